/*
 * Shrinks a Text font one point at a time until the generated text fits without truncation. Awake
 * forces vertical truncation so that overflow shows up as fewer visible characters. Static
 * instances check once; dynamic ones re-check every half second. OnEnable can first restore the
 * original size.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class TextAutoFitter : Handler
{
    private const int WAIT_FRAMES = 5;

    private Text _text;
    private int _defaultSize;

    [SerializeField] private bool _isDynamic;
    [SerializeField] private bool _restoreDefaultSize;

    private Coroutine _checkSize;

    void Awake()
    {
        _text = GetComponent<Text>();
        _defaultSize = _text.fontSize;
        _text.verticalOverflow = VerticalWrapMode.Truncate;
        _text.horizontalOverflow = HorizontalWrapMode.Wrap;
    }

    void OnEnable()
    {
        if (_restoreDefaultSize)
        {
            _text.fontSize = _defaultSize;
        }
        _checkSize = StartCoroutine(CheckSize());
    }

    void OnDisable()
    {
        StopCoroutine(_checkSize);
    }

    IEnumerator CheckSize()
    {
        // Waiting one frame gives the text generator a chance to lay out the current text.
        yield return null;

        TextGenerator textGenerator = _text.cachedTextGenerator;
        WaitForSeconds wait = new WaitForSeconds(0.5f);
        while (true)
        {
            int waitLoops = 0;
            int textLength = _text.text.Length;
            // The loop stops when nothing is generated, or when all characters are visible. For
            // multi-line text, one fewer visible character is accepted.
            while (textGenerator.characterCount > 0 && textGenerator.characterCountVisible < textLength - (textGenerator.lineCount <= 1 ? 0 : 1))
            {
                // Because waitLoops starts at 0, the first pass shrinks at once. After that the
                // font shrinks every WAIT_FRAMES frames (frames 0, 5, 10), giving the layout time
                // to regenerate.
                if (--waitLoops <= 0)
                {
                    // No step is taken if the text has changed since this check began.
                    if (_text.text.Length == textLength)
                    {
                        --_text.fontSize;
                    }
                    waitLoops = WAIT_FRAMES;
                }
                yield return null;
            }
            if (_isDynamic)
            {
                yield return wait;
            }
            else
            {
                yield break;
            }
        }
    }
}
