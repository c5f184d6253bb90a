/*
 * Turns its GameObject on or off when it wakes and whenever it is enabled, based on the serialized
 * flags. It also mirrors that result onto an attached ButtonImageSwap, when there is one.
 */
using UnityEngine;

public class PlatformFilter : MonoBehaviour
{
    [SerializeField]
    bool editorOnly = false;
    [SerializeField]
    bool standalone = true;
    [SerializeField]
    bool steam = true;
    [SerializeField]
    bool xboxOne = true;
    [SerializeField]
    bool playStation4 = true;
	[SerializeField]
	bool testModes = true;

    private void Awake()
    {
        Refresh();
    }

    private void OnEnable()
    {
        Refresh();
    }

    private void Refresh()
    {
        // Only steam and editorOnly decide the result. The object stays active only when steam is
        // set and editorOnly is not.
        bool showAll = false;
        if( steam)
        {
            showAll = true;
        }
        {
            if(editorOnly)
            {
                showAll = false;
            }
        }
        gameObject.SetActive(showAll);

        ButtonImageSwap xImageSwap = GetComponent<ButtonImageSwap>();
        if(xImageSwap != null)
        {
            xImageSwap.Enabled = showAll;
        }
    }
}
