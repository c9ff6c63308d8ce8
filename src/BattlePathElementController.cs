/*
 * Animates two sword objects while a timer runs: each frame they grow from zero toward full scale
 * and turn from their start rotation to their end rotation. When the timer finishes, they are set
 * to full scale and the end rotation. The Inspector's Euler angles are converted to quaternions
 * once, in Start.
 */
using UnityEngine;

public class BattlePathElementController : MonoBehaviour
{
    public GameObject sword1;
    public GameObject sword2;

    public Vector3 startRotation1;
    public Vector3 endRotation1;
    private Quaternion start1;
    private Quaternion end1;

    public Vector3 startRotation2;
    public Vector3 endRotation2;
    private Quaternion start2;
    private Quaternion end2;

    public Timer timer;

    void Start()
    {
        timer = new Timer();
        // The finish callback is registered here. Update is what advances the timer, so the swords
        // only move while this component updates.
        timer.StartTimer(OnTimerFinish, 0.15f, -1.0f);

        start1 = Quaternion.Euler(startRotation1);
        end1 = Quaternion.Euler(endRotation1);
        start2 = Quaternion.Euler(startRotation2);
        end2 = Quaternion.Euler(endRotation2);
    }

    void OnTimerFinish()
    {
        Vector3 scale = new Vector3(1.0f, 1.0f, 1.0f);
        sword1.transform.localScale = scale;
        sword2.transform.localScale = scale;
        sword1.transform.localRotation = end1;
        sword2.transform.localRotation = end2;
    }

    void Update()
    {
        timer.Update();

        if (timer.IsActive()) {
            var progress = timer.GetProgress();

            // Scale grows 1.5 times faster than rotation and is capped at 1, so the swords reach
            // full size at two thirds of the progress. For example, progress 0.4 gives scale 0.6.
            var scaleProgress = Mathf.Min(progress * 1.5f, 1.0f);
            var scale = new Vector3(scaleProgress, scaleProgress, scaleProgress);
            sword1.transform.localScale = scale;
            sword2.transform.localScale = scale;
            sword1.transform.localRotation = Quaternion.Lerp(start1, end1, progress);
            sword2.transform.localRotation = Quaternion.Lerp(start2, end2, progress);
        }
    }
}
