/*
 * Pulses the object's scale. It grows by targetScale percent of the original in equal steps every
 * refreshRate milliseconds, shrinks back, then waits a random sleepBetweenMin–sleepBetweenMax
 * milliseconds and repeats. With oneShot set, nothing starts on its own, and StartShot runs a
 * single grow-and-shrink cycle.
 */
using UnityEngine;

public class scaleZoom : MonoBehaviour
{
    public int sleepBetweenMin;
    public int sleepBetweenMax;

    public float targetScale = 10;
    public float duration = 3000;
    public float refreshRate = 50;
    public bool oneShot;

    float unit;
    Vector3 originalSize;
    Vector3 targetSize;

    void Start()
    {
        originalSize = transform.localScale;
        targetSize = originalSize + ((originalSize * targetScale) / 100);
        // With scale 1 and the defaults, the target is 1.1, reached in 3000 / 50 = 60 steps of
        // about 0.00167. Only the x difference sets the step, which is added to all axes.
        unit = (targetSize.x - originalSize.x) / (duration / refreshRate);
        if(!oneShot)
            InvokeRepeating("ZoomIn", 0, refreshRate / 1000);
    }

    void ZoomIn()
    {
        // Only x is compared, so the scale can pass the target by up to one step.
        if (transform.localScale.x < targetSize.x)
        {
            transform.localScale = new Vector3(transform.localScale.x + unit, transform.localScale.y + unit, transform.localScale.z + unit);
        }
        else
        {
            CancelInvoke("ZoomIn");
            InvokeRepeating("ZoomOut", 0, refreshRate / 1000);
        }
    }

    void ZoomOut()
    {
        if (transform.localScale.x > originalSize.x)
        {
            transform.localScale = new Vector3(transform.localScale.x - unit, transform.localScale.y - unit, transform.localScale.z - unit);
        }
        else
        {
            CancelInvoke("ZoomOut");
            // The integer overload of Random.Range excludes the maximum, so the pause is below
            // sleepBetweenMax.
            float timeToRetake = Random.Range(sleepBetweenMin, sleepBetweenMax) / 1000f;
            if(!oneShot)
                InvokeRepeating("ZoomIn", timeToRetake, refreshRate / 1000);
        }
    }

    public void StartShot()
    {
        CancelInvoke("ZoomIn");
        CancelInvoke("ZoomOut");
        InvokeRepeating("ZoomIn", 0, refreshRate / 1000);
    }
}
