/*
 * Drives a tree's animation and leaf particles. On enable it subscribes to weather changes,
 * waiting for GAME_INIT if no weather controller exists yet. It also starts swaying after a random
 * delay and drops leaves periodically. Windy weather sets the animator flag, shortens the leaf
 * interval and emits more leaves. Hard collisions shake the tree, and Awake attaches a pooled
 * shadow.
 */
using UnityEngine;
using System;

public class Tree : Handler {

    private TransformInterpolator _treeSwayer;
    private Animator _animator;
    public Animator animator { get { return _animator; } }
    private ParticleSystem _particles;
    private bool _isWindy = false;

    private void Awake()
    {
        _animator = GetComponentInChildren<Animator>();
        _particles = GetComponentInChildren<ParticleSystem>();
        ApplyStaticShadow();
    }

    private void OnEnable () {
        if (GameController.weatherController == null)
        {
            Events.Register(RegisterForWeatherChanges, GameEvent.Type.GAME_INIT);
        }
        else
        {
            // The event argument is unused, so null is passed.
            RegisterForWeatherChanges(null);
        }
        Invoke(() =>
        {
            _animator.SetBool("Sway", true);
        }, UnityEngine.Random.Range(0, 10));
        InvokeRepeating(() =>
        {
            DropLeaf();
        }, 5f, 10f, 5f);
    }

    private void RegisterForWeatherChanges(GameEvent ev)
    {
        // GAME_INIT may arrive while the tree is inactive, in which case it does not subscribe.
        if (!gameObject.activeSelf)
        {
            return;
        }
        var weatherController = GameController.weatherController;
        // Removing first keeps a single subscription even when this method runs repeatedly.
        weatherController.onWeatherChanged -= OnWeatherChanged;
        weatherController.onWeatherChanged += OnWeatherChanged;
        if (weatherController.currentForecast != null)
        {
            OnWeatherChanged(weatherController.currentForecast);
        }
    }

    private void OnDisable()
    {
        WeatherController weatherController = GameController.weatherController;
        if (weatherController != null)
        {
            weatherController.onWeatherChanged -= OnWeatherChanged;
        }
        Events.Unregister(RegisterForWeatherChanges, GameEvent.Type.GAME_INIT);
    }

    protected virtual void ApplyStaticShadow()
    {
        var shadow = transform.Find("Shadow");
        // A shadow is added only under an active, childless Shadow child that has no StaticShadow.
        if (shadow != null && shadow.gameObject.activeSelf && shadow.childCount == 0
            && shadow.GetComponent<StaticShadow>() == null)
        {
            ObjectPool.GetObjectAsync<GameObject>("Prefabs/Scene/TreeShadow", (o) =>
            {
                // Set before parenting with worldPositionStays false, so the 0.01 lift stays as a
                // local offset.
                o.transform.localPosition = Vector3.up * 0.01f;
                o.transform.SetParent(shadow, false);
            });
        }
    }

    private void OnWeatherChanged(WeatherController.WeatherForecast forecast)
    {
        _isWindy = forecast.weatherType == WeatherController.WeatherType.WINDY;
        _animator.SetBool("IsWindy", _isWindy);
        // The leaf interval is 5 when windy and 10 otherwise, and the last argument is half of it.
        float f = _isWindy ? 5f : 10f;
        InvokeRepeating(() =>
        {
            DropLeaf();
        }, 5f, f, f / 2);
    }

    private void SwayTree()
    {
        Vector3 rotation = _treeSwayer.transform.localRotation.eulerAngles;
        // Flips the tilt to its opposite sign each time, starting at 2 degrees from zero.
        rotation.z = rotation.z != 0f ? -rotation.z : 2f;
        _treeSwayer.Transform(Quaternion.Euler(rotation), 0f);
    }

    public void DropLeaf()
    {
        if (_animator.enabled)
        {
            // Leaves drop only while the animator is enabled: 1 to 5 when windy, otherwise 1.
            _particles.Emit(_isWindy ? UnityEngine.Random.Range(1, 6) : 1);
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.Energy() > Values.TREE_SHAKE_IMPACT_ENERGY)
        {
            Shake();
        }
    }

    public void Shake()
    {
        _animator.Play("ShakingTreeAnimation");
        _particles.Play();
        SoundManager.instance.PlayAndDispose("shakingTree", gameObject);
    }
}
