/*
 * Drives the ship combat overlay: two cannon reload bars and the cannonball count. ShowPanel
 * stores the values and starts a half-second visibility window. Update fades the canvas toward
 * visible while that window lasts and back out after it. It pushes stored values to the UI only
 * when they differ from the last values it pushed.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ShipCombatUIManager : MonoBehaviour
{
    public static ShipCombatUIManager instance;

    [Header("Referances")]
    [SerializeField] CanvasGroup canvas;
    [SerializeField] RectTransform leftCannonBarRectTrans;
    [SerializeField] Image leftCannonBarIcon;
    [SerializeField] RectTransform rightCannonBarRectTrans;
    [SerializeField] Image rightCannonBarIcon;
    [SerializeField] TextMeshProUGUI cannonBallAmountText;

    [Header("Info")]
    [SerializeField] float leftCannonWaitTimePerc = 0.5f;
    [SerializeField] float rightCannonWaitTimePerc = 0.5f;
    [SerializeField] int cannonBallAmount = 99;

    private int cannonBallAmountPrev = 0;
    private float timeLeft;
    private float leftCannonWaitTimePercPrev;
    private float rightCannonWaitTimePercPrev;
    Vector3 _vector3;

    private void OnEnable()
    {
        instance = this;
    }

    private void Update()
    {
        UpdateCanvasAlpha();

        // Bars fill by scaling the x of their RectTransform, so a value of 0.5 draws a half-width
        // bar.
        if (leftCannonWaitTimePerc != leftCannonWaitTimePercPrev)
        {
            leftCannonWaitTimePercPrev = leftCannonWaitTimePerc;
            _vector3 = leftCannonBarRectTrans.localScale;
            _vector3.x = leftCannonWaitTimePerc;
            leftCannonBarRectTrans.localScale = _vector3;
        }
        if (rightCannonWaitTimePerc != rightCannonWaitTimePercPrev)
        {
            rightCannonWaitTimePercPrev = rightCannonWaitTimePerc;
            _vector3 = rightCannonBarRectTrans.localScale;
            _vector3.x = rightCannonWaitTimePerc;
            rightCannonBarRectTrans.localScale = _vector3;
        }
        if (cannonBallAmount != cannonBallAmountPrev)
        {
            cannonBallAmountPrev = cannonBallAmount;
            cannonBallAmountText.SetText(cannonBallAmount.ToString());
        }
    }

    /// <summary>
    /// Alpha rises by deltaTime while timeLeft is positive and falls otherwise. One ShowPanel from
    /// alpha 0 brings it to about 0.5 before it fades; calling ShowPanel repeatedly keeps it
    /// rising.
    /// </summary>
    private void UpdateCanvasAlpha()
    {
        if (timeLeft > 0)
        {
            timeLeft -= Time.deltaTime;
        }
        canvas.alpha += Time.deltaTime * (timeLeft > 0 ? 1 : -1);
    }

    public void ShowPanel(float _leftCannonWaitTimePerc, float _rightCannonWaitTimePerc)
    {
        timeLeft = 0.5f;
        cannonBallAmount = PlayerData.instance.Ship.GetAmountOfItem(Common.ItemId.CannonBall);
        leftCannonWaitTimePerc = _leftCannonWaitTimePerc;
        rightCannonWaitTimePerc = _rightCannonWaitTimePerc;
        // A bar is shown only while reloading (value below 1). Its icon is fully opaque only at
        // exactly 1 and half transparent otherwise.
        leftCannonBarRectTrans.parent.gameObject.SetActive(_leftCannonWaitTimePerc < 1);
        rightCannonBarRectTrans.parent.gameObject.SetActive(_rightCannonWaitTimePerc < 1);
        leftCannonBarIcon.color = new Color(255, 255, 255, _leftCannonWaitTimePerc == 1 ? 1 : 0.5f);
        rightCannonBarIcon.color = new Color(255, 255, 255, _rightCannonWaitTimePerc == 1 ? 1 : 0.5f);
    }
}
