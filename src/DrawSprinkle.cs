/*
 * Scatters sprinkle sprites onto a treat when the player clicks it. Setting displayIndex picks a
 * sprinkle style and loads that style's sprites. Each later click spawns a batch of prefab
 * instances near the pointer, each with a random sprite from that style. The instances go under a
 * shared container, which is then re-layered in depth. The spawned transforms are tracked so
 * ClearAll can remove them, and drop items that destroy themselves take themselves off that list
 * through their destroy event.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using System;

public class DrawSprinkle : MonoBehaviour
{

    public Transform dropSprinklePrefab;
    public int generateCount = 10;
    public event System.Action OnClick;

    SpriteRenderer renderDisplay;

    PolygonCollider2D col;
    /// <summary>
    /// Sprites reload only when the value actually changes, so setting the same style again does no
    /// loading.
    /// </summary>
    public int displayIndex
    {
        get
        {
            return _displayIndex;
        }
        set
        {
            if (_displayIndex != value)
            {
                _displayIndex = value;
                loadSprinkleSprite();
            }
        }
    }

    int _displayIndex;
    public Transform container;

    List<Transform> dropSprinkles = new List<Transform>();

    List<Sprite> dropSprinkleSprites = new List<Sprite>();

    /// <summary>
    /// Indexed by displayIndex minus one; each entry is how many numbered sprites that style has,
    /// so displayIndex must run from 1 to the table length.
    /// </summary>
    int[] sprinkleCount = new int[] { 2, 2, 1, 2, 1, 2, 2, 1, 3, 2, 2, 2, 3, 1, 3 };

    // Use this for initialization
    void Start()
    {
        if (renderDisplay == null)
        {
            renderDisplay = GetComponent<SpriteRenderer>();
        }

        if (col == null)
        {
            col = GetComponent<PolygonCollider2D>();

        }

    }

    string getSprinkleUrl()
    {
        return "Image/icecream_cut/19/decoration/sprinkles/sprinkles" + _displayIndex + "_";
    }
    /// <summary>
    /// For displayIndex 9 the table gives 3, so it loads sprinkles9_1, sprinkles9_2 and
    /// sprinkles9_3 in place of the previous style's list. Zero or below loads nothing and keeps
    /// the old list.
    /// </summary>
    void loadSprinkleSprite()
    {
        if (_displayIndex <= 0)
        {
            return;
        }

        dropSprinkleSprites.RemoveAll(
            (Sprite spr) =>
            {
                    return true;
            });
        for (int i = 0; i < sprinkleCount[_displayIndex - 1]; i++)
        {
            var url = getSprinkleUrl() + (i + 1);
            var spr = SpriteLoader.LoadSprite(url);
            dropSprinkleSprites.Add(spr);
        }
    }


    void generateDropItem()
    {
        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Shake sprinkles.mp3", true), 1.0f, 0);


        // Every instance takes the pointer's world position, with x shifted at random by up to 0.5
        // either way, and the container's z.
        for (int i = 0; i < generateCount; i++)
        {
            Transform sprinkleInstance = Instantiate(dropSprinklePrefab);
            sprinkleInstance.parent = container;

            Vector3 point = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            point.z = container.position.z;
            point.x = UnityEngine.Random.Range(-0.5f, 0.5f) + point.x;
            sprinkleInstance.position = point;

            DropItem dropItem = sprinkleInstance.GetComponent<DropItem>();
            dropItem.triggerCollider = col;
            // Keeps dropSprinkles in step when an item destroys itself, so ClearAll does not
            // destroy it a second time.
            dropItem.OnDestory += onDropItemDestory;
            sprinkleInstance.localScale = Vector3.one;
            if (dropSprinkleSprites.Count > 0)
            {
                sprinkleInstance.GetComponent<SpriteRenderer>().sprite = dropSprinkleSprites[UnityEngine.Random.Range(0, dropSprinkleSprites.Count)];

            }

            dropSprinkles.Add(sprinkleInstance);

        }

        // Spawning adds children in sibling order, and this step gives them matching depths.
        container.GetComponent<DecorationContainer>().RefreshChildZPosition();

        if (OnClick != null)
        {
            OnClick();
        }
    }

    void onDropItemDestory(GameObject go)
    {
        dropSprinkles.Remove(go.transform);
    }

    /// <summary>
    /// Destroys every tracked sprinkle first, then empties the list in a separate step so the
    /// foreach never changes the list it is walking.
    /// </summary>
    public void ClearAll()
    {
        foreach (var item in dropSprinkles)
        {
            Destroy(item.gameObject);
        }
        dropSprinkles.RemoveAll(
          (Transform sprinkle) =>
          {
              return true;
          });
    }


    // Update is called once per frame
    void Update()
    {
        // Clicks do nothing until a style is chosen or while the pointer is over UI.
        if (_displayIndex <= 0)
        {
            return;
        }

        if (InputUtil.CheckMouseOnUI())
        {
            return;
        }
        if (Input.GetMouseButtonDown(0) && GetComponent<Collider2D>().enabled)
        {
            Debug.Log("DrawSprinkle");
            generateDropItem();
        }
    }

    /// <summary>
    /// Adding a fresh PolygonCollider2D makes Unity build its outline from the sprite shown now, so
    /// call this after the treat's sprite changes.
    /// </summary>
    public void RefreshSprinkleArea()
    {
        if (col)
        {
            Destroy(col);
            col = null;
        }
        col = gameObject.AddComponent<PolygonCollider2D>();
        col.isTrigger = false;
        foreach (var item in dropSprinkles) item.GetComponent<DropItem>().triggerCollider = col;
    }
}
