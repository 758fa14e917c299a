using UnityEngine;

[RequireComponent(typeof(tk2dCameraAnchor))]
public class CameraAnchorShaker : MonoBehaviour, System.IDisposable
{
    public Vector2 shakeForce = new Vector2(20f, 20f);
    public float duration = 0.3f;

    private tk2dCameraAnchor _anchor;
    private Vector2 _startOffset;
    private Commons.FullTimer _timer;

    /// <summary>
    /// Inicializa o shaker configurando o timer e o componente <code>tk2dCameraAnchor</code> correspondente.
    /// </summary>
    /// <param name="timerManager">Timer manager correspondente</param>
	public void Init(Commons.TimersManager timerManager)
    {
        _anchor = gameObject.GetComponent<tk2dCameraAnchor>();
        // The offset read here is the rest position every shake is measured from and End restores,
        // so it must be taken before any shake starts.
        _startOffset = _anchor.AnchorOffsetPixels;

        // A timer left by an earlier Init is disposed first, so calling Init twice never leaves
        // two timers driving the same anchor.
        if (_timer != null)
        {
            _timer.Dispose();
        }

        _timer = timerManager.CreateFullTimer(End);
        _timer.onRunning = Shake;
	}

    /// <summary>
    /// Inicia o efeito de sacudida.
    /// </summary>
    public void StartShake()
    {
        // Init must have run first; before it, or after Dispose, the timer is null and this call
        // throws.
        _timer.Start(System.TimeSpan.FromSeconds(duration));
    }

    /// <summary>
    /// Reposiciona o offset para a posição inicial.
    /// </summary>
    private void End()
    {
        _anchor.AnchorOffsetPixels = _startOffset;
    }

    /// <summary>
    /// Atualiza o offset fazendo o efeito de sacudida com base na duração e força desejadas.
    /// </summary>
    private void Shake()
    {
        Vector2 value = _anchor.AnchorOffsetPixels;

        // Each frame offsets from the stored start rather than the current value, so the jitter
        // never drifts away from the rest position.
        value.x = _startOffset.x + GetAxisShake(shakeForce.x);
        value.y = _startOffset.y + GetAxisShake(shakeForce.y);

        _anchor.AnchorOffsetPixels = value;
    }

    /// <summary>
    /// Calcula o valor randomico para o eixo actual a partir da força desejada.
    /// </summary>
    /// <param name="value">Força do efeito</param>
    /// <returns>O valor randomico do eixio calculado a partir da força desejada</returns>
    private float GetAxisShake(float value)
    {
        // Gives a value spread evenly over [-value, value); for a force of 20 the offset moves
        // anywhere from -20 up to just under 20 pixels.
        return -value + (value * 2f) * Random.value;
    }

    public void Dispose()
    {
        if (_timer != null)
        {
            _timer.Dispose();
            _timer = null;
        }
    }
}
