/*
 * Fades a full-screen canvas group in and out with coroutines. Show waits, fades alpha to 1 and
 * then invokes afterEvent. Hide stops every running coroutine, including an unfinished fade-in, so
 * that fade's afterEvent never fires, and then fades to 0. Both fades share _totalTime.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class BlackScreenManager : MonoBehaviour
{
    public static BlackScreenManager instance;

    [Header("Referances")]
    [SerializeField] CanvasGroup canvas;

    [HideInInspector] public UnityEvent afterEvent;

    private float _totalTime;
    private Coroutine _hideRoutine;

    private void OnEnable()
    {
        instance = this;

        canvas.alpha = 0;
        // A new event is created on every enable, so listeners added before a re-enable are
        // dropped.
        afterEvent = new UnityEvent();
    }

    public void Show(float _delay, float _fadeInTimeSec)
    {
        if (_hideRoutine != null) StopCoroutine(_hideRoutine);
        StartCoroutine(ShowAsync(_delay, _fadeInTimeSec));
    }
    private IEnumerator ShowAsync(float _delay, float _fadeInTimeSec)
    {
        yield return new WaitForSeconds(_delay);

        _totalTime = 0;
        while (canvas.alpha < 1)
        {
            _totalTime = Time.deltaTime + _totalTime;
            // Clamping the elapsed time makes the lerp reach exactly 1, which ends the loop. The
            // fade always starts from 0, whatever the current alpha; for example, with a 2 s fade,
            // 0.5 s in gives alpha 0.25.
            if (_totalTime > _fadeInTimeSec)
            {
                _totalTime = _fadeInTimeSec;
            }
            canvas.alpha = Mathf.Lerp(0, 1, _totalTime / _fadeInTimeSec);

            yield return new WaitForEndOfFrame();
        }

        afterEvent.Invoke();
    }

    public void Hide(float _delay, float _fadeInTimeSec)
    {
        StopAllCoroutines();
        _hideRoutine = StartCoroutine(HideAsync(_delay, _fadeInTimeSec));
    }
    private IEnumerator HideAsync(float _delay, float _fadeInTimeSec)
    {
        yield return new WaitForSeconds(_delay);

        _totalTime = 0;
        while (canvas.alpha > 0)
        {
            _totalTime = Time.deltaTime + _totalTime;
            if (_totalTime > _fadeInTimeSec)
            {
                _totalTime = _fadeInTimeSec;
            }
            canvas.alpha = Mathf.Lerp(1, 0, _totalTime / _fadeInTimeSec);

            yield return new WaitForEndOfFrame();
        }
    }
}
