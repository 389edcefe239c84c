using UnityEngine;

/// <summary>
/// Keeps its object moving while enabled: a looping spin, a scale pulse, or both (e.g. the
/// loading spinner). LoadingScreen cancels these tweens before it destroys its overlay.
/// </summary>
public class Tweener : MonoBehaviour
{
    // Degrees per loop around the local Z axis; 0 turns the spin off.
    [SerializeField] private float rotationDegrees = -360f;
    [SerializeField] private float rotationDuration = 1f;

    // Scale reached at the top of each pulse; 1 turns the pulse off.
    [SerializeField] private float pulseScale = 1f;
    [SerializeField] private float pulseDuration = 0.5f;

    private Vector3 initialScale;
    private Quaternion initialRotation;

    private void Awake()
    {
        initialScale = transform.localScale;
        initialRotation = transform.localRotation;
    }

    private void OnEnable()
    {
        if (rotationDegrees != 0f)
        {
            LeanTween.rotateAroundLocal(gameObject, Vector3.forward, rotationDegrees, rotationDuration).setLoopClamp();
        }

        if (pulseScale != 1f)
        {
            LeanTween.scale(gameObject, initialScale * pulseScale, pulseDuration).setEase(LeanTweenType.easeInOutSine).setLoopPingPong();
        }
    }

    /// <summary>
    /// Without the cancel, each enable would stack another endless tween on the object.
    /// </summary>
    private void OnDisable()
    {
        LeanTween.cancel(gameObject);
        transform.localScale = initialScale;
        transform.localRotation = initialRotation;
    }
}
