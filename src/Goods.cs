/// <summary>
/// Describes one shop item: its type, index (-1 when unset), iapId string and whether it was
/// bought.
/// </summary>
public class Goods {

	public ItemType type;

	public int itemIdx = -1;

	public string iapId = string.Empty;

	public bool isBuy = false;

	public Goods(ItemType type,int itemIdx,string iapId,bool isBuy){
		this.type = type;
		this.itemIdx = itemIdx;
		this.iapId = iapId;
		this.isBuy = isBuy;
	}
}
