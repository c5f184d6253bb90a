using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class ObjectivePointer : MonoBehaviour
{    
    [SerializeField]
    Image arrowImage;
    [SerializeField]
    TextMeshProUGUI distanceText;    
    public GameObject destObject;

    /// <summary>
    /// Starts at a value no real distance can take, so the first frame with a target always writes
    /// the label.
    /// </summary>
    int distanceInMeters = -99999;
    
    private Transform     localTransform;
    private RectTransform    rectTransform;
    private RectTransform arrowTransform;   

    // Use this for initialization
    void OnEnable() 
    {        
        localTransform  = transform;
        rectTransform   = GetComponent<RectTransform>();        
        // Cached on every enable; arrowImage must be assigned in the inspector or this throws.
        arrowTransform  = arrowImage.GetComponent<RectTransform>();    
    }
    
    // Update is called once per frame
    void Update() 
    {
        // Hide unless there is something to point at.
        // ---------------------------------
        if( destObject == null )
        {
            // Checked before setting so a hidden pointer does not rewrite the flag every frame.
            if( arrowImage.enabled    ) arrowImage.enabled   = false;
            if( distanceText.enabled ) distanceText.enabled = false;
            return;
        }
        
        
        Camera cam = Camera.main;
        if( cam == null )
            return;

        // Half width and height
        // -----------------------------
        float halfWidth  = rectTransform.rect.width  * 0.5f + cam.pixelWidth  * 0.05f;
        // These are the edge limits in pixels, not half sizes: half the pointer rect plus 5% of
        // the screen. At 1920 wide with a 100 wide rect, x must stay between 146 and 1774.
        float halfHeight = rectTransform.rect.height * 0.5f + cam.pixelHeight * 0.05f;
        
        float opHalfWidth  = cam.pixelWidth  - halfWidth;
        float opHalfHeight = cam.pixelHeight - halfHeight;
        
        // On a screen too small for both margins, the limits cross; both collapse to the centre
        // line.
        if( halfWidth > opHalfWidth )
        {
            halfWidth= opHalfWidth = cam.pixelWidth*0.5f;
        }
        
        if( halfHeight > opHalfHeight )
        {
            halfHeight = opHalfHeight = cam.pixelHeight*0.5f;
        }

        bool isBehind   = false;

        // std code to figure out where to put the indicator
        // ----------------------------------------
        Vector3 screenPoint = cam.WorldToViewportPoint( destObject.transform.position );

        // Maps viewport 0..1 to -1..1 around the screen centre.
        screenPoint.x -= 0.5f;
        screenPoint.y -= 0.5f;

        screenPoint = 2.0f * screenPoint;
        
        // A point behind the camera projects mirrored, so x and y are flipped to make the arrow
        // point toward the side the target is really on.
        if (screenPoint.z < 0.0f) 
        {
            screenPoint.x *= -1.0f;
            screenPoint.y *= -1.0f;
            isBehind = true;
        }
        screenPoint.z = 0.0f; // no need to push things around.

        // Back from -1..1 to pixel coordinates.
        Vector3 underArrowPosition = new Vector3( cam.pixelWidth*0.5f  * screenPoint.x  + cam.pixelWidth*0.5f, 
                                                    cam.pixelHeight*0.5f * screenPoint.y + cam.pixelHeight*0.5f  , 0.0f );
        
        // Move the up enough to not clip the bottom of the screen
        Vector3 aboveArrowPosition = underArrowPosition;
        // The pointer is placed half its height above the target's screen point.
        aboveArrowPosition.y += rectTransform.rect.height*0.5f;
        
        float rotation  = 0.0f;
        
        // Check to see if we're behind or out of range.
        bool out_of_range   =   aboveArrowPosition.x < halfWidth    || 
                                aboveArrowPosition.x > opHalfWidth  || 
                                aboveArrowPosition.y < halfHeight   || 
                                aboveArrowPosition.y > opHalfHeight  ||
                                isBehind;
        
        if( out_of_range )
        {
            Vector3 screenCenter        = new Vector3(  cam.pixelWidth*0.5f,
                                                        cam.pixelHeight*0.5f, 0.0f );
            
            // Build the limited rect for the arrow
            Bounds limit = new Bounds(  screenCenter,
                                        new Vector3( Mathf.Max(cam.pixelWidth -   halfWidth*2.0f, 0.0f),
                                                     Mathf.Max(cam.pixelHeight -  halfHeight*2.0f, 0.0f), 
                                                     0.0f ));
            
            float   distance;
            // The ray starts at the screen centre, inside the limit box, so the returned distance
            // can be negative; Abs gives the exit point on the box edge.
            Ray     limitRay = new Ray( screenCenter, aboveArrowPosition - screenCenter );
            
            if( limit.IntersectRay(limitRay, out distance) )
            {
                aboveArrowPosition = limitRay.GetPoint( Mathf.Abs(distance) );
            }

            if( isBehind )
            {
                // need to intersect with the edge to rotate the arrow properly.
                limitRay = new Ray( screenCenter, underArrowPosition - screenCenter );
                if( limit.IntersectRay(limitRay, out distance) )
                {
                    underArrowPosition = limitRay.GetPoint( Mathf.Abs(distance) );
                }

                // Behind the camera the arrow points outward from the centre toward the clamped
                // edge point.
                rotation    = Mathf.Atan2( underArrowPosition.y - screenCenter.y, underArrowPosition.x - screenCenter.x);
            }
        }
        
        // calc the rotation if the item is in view
        if( !isBehind )
        {
            // In view this points from the pointer down to the target (-90 degrees); once clamped,
            // it points from the edge toward the target's screen spot.
            rotation    = Mathf.Atan2( underArrowPosition.y - aboveArrowPosition.y, underArrowPosition.x - aboveArrowPosition.x);
        }
        
        // put into the proper place
        arrowTransform.localRotation    = Quaternion.Euler(0.0f,0.0f,rotation*Mathf.Rad2Deg);
        distanceText.transform.position = arrowTransform.position;
        
        // update the distance
        int dist = (int) ( Vector3.Distance( 
                                    cam.transform.position, 
                                    destObject.transform.position) );// game specific units to m.
        
        // The string is rebuilt only when the whole-meter value changes, not every frame.
        if( dist != distanceInMeters )
        {
            distanceInMeters        = dist;
            distanceText.text       = dist+"m";
        }

        if( !arrowImage.enabled )    arrowImage.enabled = true;
        if( !distanceText.enabled ) distanceText.enabled = true;
        
        // put our position on the arrow - the distance is handled by prefab
        localTransform.position  = aboveArrowPosition;
    }

    public void SetColor( Color c )
    {
        if( arrowImage != null ) arrowImage.color = c;        
    }

}
