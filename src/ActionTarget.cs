/*
 * Scene target that can be shown or hidden, and that tests whether an ActionPoint sits close
 * enough to count as reaching it.
 */
using UnityEngine;

public class ActionTarget : MonoBehaviour
{
    public ActionTarget() { }
    public void Show(bool bShow = true)
    {
        this.gameObject.SetActive(bShow);
    }

    public bool CheckTarget(ActionPoint xActionPoint)
    {
        Vector3 vSelfPos = this.transform.position;
        Vector3 vTargetPos = xActionPoint.transform.position;
        float fActionPointY = vSelfPos.y;
        float fSelfY = vTargetPos.y;
        vSelfPos.y = 0;
        vTargetPos.y = 0;
        // Heights are compared separately from the flattened ground distance. For example, an
        // offset of (0.3, 0.05, 0) matches, but (0.3, 0.2, 0) does not.
        if ((vSelfPos - vTargetPos).magnitude < 0.4f && Mathf.Abs(fActionPointY - fSelfY) < 0.1f)
        {
            return true;
        }
        return false;
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(this.transform.position, 0.25f);
    }
}
