using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Bar filled to a progress fraction (0 to 1), or to a value out of maxValue. An optional formatter
/// writes the label from the progress; threshold markers can be painted along the bar.
/// </summary>
public class ProgressBar : MonoBehaviour
{
    public abstract class Formatter
    {
        public abstract string Format(float progress);
    }

    /// <summary>
    /// "value/max" in whole units of maxValue, both divided by divider; with maxValue 50 and
    /// divider 10, progress 0.4 shows "2/5".
    /// </summary>
    public class SlashFormatter : Formatter
    {
        ProgressBar _progressBar;
        int _divider;

        public SlashFormatter(ProgressBar progressBar) : this(progressBar, 1)
        {
        }

        public SlashFormatter(ProgressBar progressBar, int divider)
        {
            _progressBar = progressBar;
            _divider = Mathf.Max(1, divider);
        }

        public override string Format(float progress)
        {
            int value = Mathf.RoundToInt(progress * _progressBar.maxValue);
            return string.Format("{0}/{1}", value / _divider, _progressBar.maxValue / _divider);
        }
    }

    public class PercentFormatter : Formatter
    {
        public override string Format(float progress)
        {
            return Mathf.RoundToInt(progress * 100f) + "%";
        }
    }

    public class ExternalFormatter : Formatter
    {
        Func<float, string> _format;

        public ExternalFormatter(Func<float, string> format)
        {
            _format = format;
        }

        public override string Format(float progress)
        {
            return _format(progress);
        }
    }

    [SerializeField]
    Image _content;

    [SerializeField]
    Text _text;

    [SerializeField]
    RectTransform _tresholds;

    [SerializeField]
    int _maxValue = 100;

    bool _initialized;
    float _progress;
    Formatter _formatter;

    /// <summary>
    /// Called with the new progress on every SetProgress that is not silent.
    /// </summary>
    public Action<float> onProgressListener;

    /// <summary>
    /// When false the label may show progress above the maximum; the fill is always clamped.
    /// </summary>
    public bool clampTextValue { get; set; }

    protected virtual void Awake()
    {
        Init();
    }

    protected virtual void Init()
    {
        if (_initialized)
        {
            return;
        }
        _initialized = true;
        clampTextValue = true;
        if (_content == null)
        {
            Transform content = transform.Find("Content");
            _content = content != null ? content.GetComponent<Image>() : null;
        }
        if (_text == null)
        {
            Transform text = transform.Find("Text");
            _text = text != null ? text.GetComponent<Text>() : GetComponentInChildren<Text>(true);
        }
    }

    public void SetFormatter(Formatter formatter)
    {
        Init();
        _formatter = formatter;
        UpdateText();
    }

    public void SetProgress(float progress)
    {
        SetProgress(progress, false);
    }

    public void SetProgress(int value)
    {
        SetProgress(value, false);
    }

    public void SetProgress(int value, bool silent)
    {
        SetProgress(maxValue > 0 ? (float)value / maxValue : 0f, silent);
    }

    /// <summary>
    /// A silent change does not call onProgressListener.
    /// </summary>
    public void SetProgress(float progress, bool silent)
    {
        Init();
        _progress = progress;
        if (_content != null)
        {
            RectTransform fill = _content.rectTransform;
            fill.anchorMax = new Vector2(Mathf.Clamp01(progress), fill.anchorMax.y);
        }
        UpdateText();
        if (!silent && onProgressListener != null)
        {
            onProgressListener(progress);
        }
    }

    void UpdateText()
    {
        if (_formatter != null && _text != null)
        {
            _text.text = _formatter.Format(clampTextValue ? Mathf.Clamp01(_progress) : _progress);
        }
    }

    public void SetContentImageColor(Color color)
    {
        Init();
        if (_content != null)
        {
            _content.color = color;
        }
    }

    /// <summary>
    /// Places count markers made from prefab along the bar. The callback sets up each marker and
    /// returns the value, out of maxValue, where it sits; markers left from a longer list are removed.
    /// </summary>
    public void PaintTresholds(string prefab, int count, Func<RectTransform, int, int> callback)
    {
        PrefabInstanceCreator creator = new PrefabInstanceCreator(GetTresholdsContainer(), prefab, false);
        for (int i = 0; i < count; i++)
        {
            int index = i;
            creator.GetInstance(index, t => {
                RectTransform marker = t as RectTransform;
                float x = maxValue > 0 ? Mathf.Clamp01((float)callback(marker, index) / maxValue) : 0f;
                marker.anchorMin = new Vector2(x, marker.anchorMin.y);
                marker.anchorMax = new Vector2(x, marker.anchorMax.y);
                marker.anchoredPosition = new Vector2(0f, marker.anchoredPosition.y);
            });
        }
        creator.RemoveUnused();
    }

    /// <summary>
    /// Markers go to their own child stretched over the bar, made on first use if the bar has none.
    /// </summary>
    RectTransform GetTresholdsContainer()
    {
        if (_tresholds == null)
        {
            _tresholds = transform.Find("Tresholds") as RectTransform;
        }
        if (_tresholds == null)
        {
            _tresholds = new GameObject("Tresholds", typeof(RectTransform)).transform as RectTransform;
            _tresholds.SetParent(transform, false);
            _tresholds.anchorMin = Vector2.zero;
            _tresholds.anchorMax = Vector2.one;
            _tresholds.sizeDelta = Vector2.zero;
        }
        return _tresholds;
    }

    public int maxValue
    {
        get { return _maxValue; }
        set
        {
            Init();
            _maxValue = value;
            UpdateText();
        }
    }

    public int progressInt
    {
        get { return Mathf.RoundToInt(_progress * maxValue); }
    }

    public string text
    {
        get
        {
            Init();
            return _text != null ? _text.text : null;
        }
        set
        {
            Init();
            if (_text != null)
            {
                _text.text = value;
            }
        }
    }
}
