/*
 * Tints the first light found toward random colours while the disco runs, and brings in a pooled
 * disco ball that plays a leave animation when the layer is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

public class DiscoLayer : MonoBehaviour
{
    private Light _light;
    private Image _discoBall;
    private float _speed;
    private Color _targetColor;

    private void Start()
    {
        _targetColor = new Color(0.5f, 0.2f, 0.5f, 0.5f);
        _light = FindObjectOfType<Light>();
        // The ball hangs on the canvas beside the layer, so it can play its leave after the layer is gone.
        _discoBall = ObjectPool.GetObject<GameObject>(Prefabs.UI_DISCO_BALL).GetComponent<Image>();
        _discoBall.transform.SetParent(transform.parent, false);
        // Colour changes begin after three seconds; until then _speed is zero, so Update leaves
        // the light unchanged.
        Invoke("ChangeColor", 3);
    }

    private void ChangeColor()
    {
        _speed = Random.Range(2.0f, 5.0f);
        _targetColor.a = Random.Range(0.2f, 0.6f);
        _targetColor.r = Random.Range(0.0f, 1.0f);
        _targetColor.g = Random.Range(0.0f, 1.0f);
        _targetColor.b = Random.Range(0.0f, 1.0f);

        // Schedules itself again every 0.5 to 2 seconds for as long as the layer exists.
        Invoke("ChangeColor", Random.Range(0.5f, 2f));
    }

    private void Update()
    {
        if(_speed > 0)
        {
            // Each channel closes part of the gap to its target every frame; at speed 4 and 60
            // frames per second, that is about 6.7 percent per frame.
            float a = Mathf.Lerp(_light.color.a, _targetColor.a, Time.deltaTime * _speed);
            float r = Mathf.Lerp(_light.color.r, _targetColor.r, Time.deltaTime * _speed);
            float g = Mathf.Lerp(_light.color.g, _targetColor.g, Time.deltaTime * _speed);
            float b = Mathf.Lerp(_light.color.b, _targetColor.b, Time.deltaTime * _speed);
            _light.color = new Color(r, g, b, a);
        }
    }

    public void Destroy()
    {
        _discoBall.GetComponent<Animator>().Play("DiscoBallLeave");
        Destroy(gameObject);
        // The light is left white with zero alpha, and the ball is destroyed three seconds later,
        // after its leave animation.
        _light.color = new Color(1f, 1f, 1f, 0f);
        Destroy(_discoBall.gameObject, 3);
    }
}
