/*
 * Shows a short pooled message with an optional multiplier badge. The static Show loads the prefab
 * asynchronously, then fills the text and the badge. ApplyObject plays the animation and hands the
 * object back to the pool after three seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class CheerfulView : View
{
    Text _text;
    Text _multiplier;
    Animator _animator;

    public static void Show(string text, int multiplier)
    {
        ObjectPool.GetObjectAsync<GameObject>("Prefabs/UI/CheerfulView", (go) =>
        {
            CheerfulView cheerfulView = go.GetComponent<CheerfulView>();
            cheerfulView.Show(text, UIController.canvas3D.transform);
            cheerfulView._multiplier.text = $"x{multiplier}";
            // The badge's parent is hidden for multipliers of 1 or less, so "x1" is never shown.
            cheerfulView._multiplier.transform.parent.gameObject.SetActive(multiplier > 1);
        });
    }

    void Awake()
    {
        _animator = GetComponent<Animator>();
        _text = GetComponentInChildren<Text>();
        _multiplier = transform.Find("Multiplier/Text").GetComponent<Text>();
    }

    protected override void ApplyObject(object obj)
    {
        _text.text = obj as string;
        _animator.Play("ShowHideLEFT");
        ObjectPool.Dispose(gameObject, 3f);
    }
}
