/*
 * Draws a minimap icon for its GameObject. Start creates an icon from a prefab that all instances
 * share, places it in the map's bottom, normal or top layer according to Order, and sets its
 * sprite from Texture. Update maps the object's world x and z onto the map image each frame, using
 * the map's two calibration points. It also scales the icon against the map's zoom, optionally
 * rotates it with the object's yaw, and makes it blink for an active vehicle not under AI control.
 * OnDestroy removes the icon.
 */
using UnityEngine;
using UnityEngine.UI;
using Ralleno.Framework20;

public class MapItem : MonoBehaviour
{
    public Map map;
    private RectTransform mapTransform;

    public Texture2D Texture;

    public bool ObjectRotation;

    public float CustomSize = 1f;
    /// <summary>
    /// Only set when Size is ObjectSize: the mean of the x and z half-extents, so extents (2, 1, 4)
    /// give 3.
    /// </summary>
    [HideInInspector] public float m_fObjectSize = 1;

    public EMapItemSize Size;
    public EMapItemOrder Order;

    private Image m_xImage;
    private RectTransform m_xImageTransform;
    /// <summary>
    /// Shared by all instances and loaded on the first Start; if loading fails, Start exits before
    /// creating any icon.
    /// </summary>
    static private Object m_xMapItemPrefab;

    public Vehicle VehicleRef;

    void Start()
    {
        if(map == null)
        {
            map = MainGame.me.Map;
        }

        if (m_xMapItemPrefab == null)
        {
            m_xMapItemPrefab = Resources.Load("system/MapItemPrefab");
            if (m_xMapItemPrefab == null)
                return;
        }

        // Falls back to a Vehicle on the same object; it stays null for non-vehicles, which skips
        // the color logic in Update.
        if(VehicleRef == null)
        {
            VehicleRef = this.GetComponent<Vehicle>();
        }

        GameObject xInstance = Instantiate(m_xMapItemPrefab) as GameObject;
        // An Order outside these three cases leaves the new icon without a parent.
        switch(Order)
        {
            case EMapItemOrder.Bottom:
            {
                xInstance.transform.SetParent(map.m_xItemsBottom);
                break;
            }
            case EMapItemOrder.Normal:
            {
                xInstance.transform.SetParent(map.m_xItemsNormal);
                break;
            }
            case EMapItemOrder.Top:
            {
                xInstance.transform.SetParent(map.m_xItemsTop);
                break;
            }
        }
        m_xImage = xInstance.GetComponent<Image>();
        m_xImageTransform = xInstance.GetComponent<RectTransform>();
        mapTransform = map.GetComponent<RectTransform>();

        if(this.Texture != null)
        {
            Sprite xSprite = Sprite.Create(Texture, new Rect(0, 0, Texture.width, Texture.height), new Vector2(0.5f, 0.5f));
            m_xImage.sprite = xSprite;
        }

        // 16 by 16 is the base size before Update applies the scale factor.
        m_xImage.rectTransform.sizeDelta = new Vector3(16f, 16f, 0);
        m_xImage.rectTransform.pivot = new Vector3(0.5f, 0.5f);
        m_xImage.rectTransform.anchorMin = new Vector3(0f, 1f);
        m_xImage.rectTransform.anchorMax = new Vector3(0f, 1f);

        if(Size == EMapItemSize.ObjectSize)
        {
            // Measures the renderer bounds of the parent transform, not of this object.
            Vector3 xExtens = eGfx.GetBoundsFromRenderer(this.transform.parent).extents; //exten egy bounding box fele. x = a szelessege exten / 2
            m_fObjectSize = (xExtens.x + xExtens.z) / 2f;
        }

    }

    void Update()
    {
        if (map == null || !map.gameObject.activeInHierarchy) return;

        if (VehicleRef)
        {
            if(VehicleRef.m_bAI == false && VehicleRef.m_bActive == true)
            {
                // sin(time*8) has a period of about 0.785 s, so the icon is grey for half of each
                // period and white for the other half.
                float flash = Mathf.Sin(Time.time * 8);

                if (flash > 0.0f)
                    m_xImage.color = Color.grey;
                else
                    m_xImage.color = Color.white;
            }
            else
                m_xImage.color = Color.white;
        }

        Vector3 pos_3d = this.transform.position;

        Vector3 posRef1_3d = map.Calibration1.transform.position;
        Vector3 posRef2_3d = map.Calibration2.transform.position;

        Vector2 posRef1_2d = map.Calibration1.ImagePosition;
        Vector2 posRef2_2d = map.Calibration2.ImagePosition;

        Vector2 pos_2d;
        // Example: if calibration 1 is at world x 0 and image x 100, and calibration 2 is at world
        // x 50 and image x 600, an object at world x 20 gives 100 + 500*20/50 = 300. World z maps
        // to image y the same way.
        pos_2d.x = posRef1_2d.x + ((posRef2_2d.x - posRef1_2d.x) * (pos_3d.x - posRef1_3d.x) / (posRef2_3d.x - posRef1_3d.x));
        pos_2d.y = posRef1_2d.y + ((posRef2_2d.y - posRef1_2d.y) * (pos_3d.z - posRef1_3d.z) / (posRef2_3d.z - posRef1_3d.z));

        if (mapTransform == null) return;

        Vector3 scale = mapTransform.localScale;

        Vector3 posPanel = map.MapHolder.sizeDelta;// <= ez a teto ranezest ki lehet vele kerdezni, maskepp nem lehet kiolvasni Transform*RectTransofrmbol

        // Prevents the division by scale.x below.
        if (scale.x == 0.0f) 
            return;

        if (m_xImageTransform == null) 
            return;

        //Rotation
        if(ObjectRotation)
        {
            // The world yaw is negated because a positive UI z rotation turns the other way on
            // screen from a positive yaw seen from above.
            m_xImageTransform.localEulerAngles = new Vector3(0f, 0f, -transform.eulerAngles.y);
        }

        // Cancels the map's zoom so the icon keeps its on-screen size; at map scale 2 a Big icon
        // gets 0.5*1.5 = 0.75, and Normal keeps the factor at 1.
        float xSize = 1f / scale.x;

        switch(Size)
        {
            case EMapItemSize.Small:
            {
                xSize *= 0.75f;

                break;
            }
            case EMapItemSize.Big:
            {
                xSize *= 1.5f;

                break;
            }
            case EMapItemSize.Custom:
            {
                xSize *= CustomSize;

                break;
            }
            case EMapItemSize.ObjectSize:
            {
                xSize *= m_fObjectSize * map.UnitScale;

                break;
            }
        }

        // Image y is negated for UI local space, where y grows upward.
        m_xImageTransform.localPosition = new Vector3(pos_2d.x, -pos_2d.y, 0);
        m_xImageTransform.localScale = new Vector2(xSize, xSize);
    }

    /// <summary>
    /// The icon lives under the map's layers rather than under this object, so it has to be
    /// destroyed here.
    /// </summary>
    private void OnDestroy()
    {
        if(m_xImage != null)
            Destroy(m_xImage.gameObject);
    }
}
