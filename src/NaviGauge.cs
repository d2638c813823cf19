/*
 * Receives the tweened count each step, fills its Image by that count over the total event count
 * and shows the count truncated to a whole number.
 */
using UnityEngine;
using UnityEngine.UI;

public class NaviGauge : MonoBehaviour {

    private Image img;
    public Text unLockEvtxt;

    public void GaugeAct(float addNum)
    {
        if (img == null)
        {
            img = GetComponent<Image>();
        }
        
        img.fillAmount = addNum / Manager.mg.eventTotalNum;

        unLockEvtxt.text = (int)addNum + "/" + Manager.mg.eventTotalNum;
    }
}
