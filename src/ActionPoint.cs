/*
 * Scene marker shown or hidden by toggling its GameObject, and drawn in the editor as a red wire
 * sphere.
 */
using UnityEngine;

public class ActionPoint : MonoBehaviour
{
    public ActionPoint() { }

    public void Show(bool bShow = true)
    {
        this.gameObject.SetActive(bShow);
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(this.transform.position, 0.25f);
    }
}
