/// <summary>
/// Kinds of lockable items. Food types are covered by the all-level purchase, Deco types by the
/// all-content purchase and eShop (the ice cream booths) only by the full version; see IapManager.
/// </summary>
public enum ItemType
{
    eShop,

    // Food
    eIcecreamFoodColor,
    eIcecreamFoodMixMachine,
    eIcecreamFoodMixMachine2,
    eIcecreamFoodSprinkles,
    eMacaronFoodColor,
    eMacaronFoodIcecream,
    eMacaronFoodMixMachine,
    eRoseFoodIcecream,
    eUnicornFoodDrink,
    eUnicornFoodMachine,

    // Deco
    eIcecreamDecoIcing,
    eIcecreamDecoSyrup,
    eIcecreamDecoSprinkles,
    eIcecreamDecoFruit,
    eIcecreamDecoCandy,
    eIcecreamDecoCoating,
    eMacaronDecoSyrup,
    eMacaronDecoSprinkles,
    eMacaronDecoBox,
    eUnicornDecoCup,
    eUnicornDecoMold,
    eUnicornDecoSprinkles,
    eUnicornDecoFruit,
    eUnicornDecoCandy,
}
