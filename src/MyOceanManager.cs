/*
 * Each physics step after loading, eases the Crest FFT wave weight toward a target set by where
 * the player is and whether they are in their own ship.
 */
using UnityEngine;
using UnityEngine.Rendering;
using Crest;

public class MyOceanManager : MonoBehaviour
{
    [HeaderAttribute("Referances")][SerializeField] private ShapeFFT shapeFFT;
    [HeaderAttribute("Settings")][SerializeField] private float changeSpeed = 0.02f;
    [SerializeField] private float minWeight = 0.45f;
    [SerializeField] private float maxWeight = 0.85f;
    [HeaderAttribute("Infos")][SerializeField] private float targetWeight = 0.5f;

    private void FixedUpdate()
    {
        if (GameManager.instance.isLoaded)
        {
            if (Player.instance.isOnOcean)
                targetWeight = maxWeight * (Player.instance.isInOurShip ? 1 : 0.8f);

            else// Player is outside of all arriving zones and not on ocean...
                targetWeight = Mathf.Clamp(1 - Player.instance.ActiveZoneManager.GetArrivingPerc(),
                   minWeight, maxWeight * (Player.instance.isInOurShip ? 1 : 0.75f));

            // SmoothStep with a fixed t of 0.02 moves about 0.12% of the gap per step.
            shapeFFT._weight = Mathf.SmoothStep(shapeFFT._weight, targetWeight, changeSpeed);
        }
    }
}
