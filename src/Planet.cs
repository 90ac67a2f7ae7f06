/*
 * Hides a planet after it has stayed off-screen for four seconds. Each enable starts this
 * countdown. Leaving the view restarts it once the planet has been seen, and coming into view
 * cancels it. Disabling clears the seen flag, so a reused planet starts over.
 */
using System.Collections;
using UnityEngine;

public class Planet : MonoBehaviour
{
    bool wasVisibleOnce;
    MeshRenderer meshRenderer;
    Swayer sway;


    void Awake()
    {
        sway = GetComponent<Swayer>();
    }

    void OnEnable()
    {
        StartCoroutine(WaitAndFade());
    }

    public bool IsVisible
    {
        get
        {
            if (!meshRenderer)
            {
                meshRenderer = GetComponent<MeshRenderer>();
            }

            // Reading visibility here also latches wasVisibleOnce, so the countdown loop itself
            // records a first sighting.
            var visible = meshRenderer.isVisible;

            if (visible)
            {
                wasVisibleOnce = true;
            }

            return visible;
        }
    }

    public void SetPosition(Vector3 position)
    {
        transform.position = position;
    }

    public void SetPosition(Transform target)
    {
        var targetPos = target.transform.position;
        transform.position = targetPos;
        // Moving the Swayer's starting position keeps its motion centred on the new spot; the
        // Vector3 overload leaves that position unchanged.
        sway.startingPosition = targetPos;
    }

    void OnBecameInvisible()
    {
        if (wasVisibleOnce && gameObject.activeSelf)
        {
            StopAllCoroutines();
            StartCoroutine(WaitAndFade());
        }
    }

    void OnBecameVisible()
    {
        wasVisibleOnce = true;
        StopAllCoroutines();
    }

    IEnumerator WaitAndFade()
    {
        var elapsed = 0f;

        while (!IsVisible)
        {
            elapsed += Time.deltaTime;

            if (elapsed >= 4)
            {
                // Once deactivated the object runs no coroutines, so the countdown ends here.
                gameObject.SetActive(false);
                StopAllCoroutines();
            }

            yield return null;
        }

    }


    void OnDisable()
    {
        wasVisibleOnce = false;
    }
}
