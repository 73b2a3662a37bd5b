/*
 * Types text out character by character like speech, cycling sprites on an optional image. Animate
 * first renders the full text invisibly with auto-sizing on. On the next frame it freezes that
 * size, clears the text, restores opacity and starts the typing coroutine, so the text keeps the
 * size fitted to the whole content. Rush stops typing and shows everything, and disabling also
 * stops it. isAnimating is true from Animate until typing finishes or is stopped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TextSpeechAnimator : Handler
{
	public List<Sprite> sprites;
	public Image image;
	public TextMeshProUGUI text;
	public bool isAnimating { get; private set; }

	private Coroutine _animationCoroutine;
	private string _textContent;

	public void Awake()
	{
		text = GetComponentInChildren<TextMeshProUGUI>();
	}

	public void Animate(string content)
	{
		isAnimating = true;
		text.text = null;
		_textContent = content;
		Prepare();
	}
	
	private void OnDisable()
	{
		if (isAnimating)
		{
			StopCoroutine(_animationCoroutine);
			isAnimating = false;
		}
	}
	
	private IEnumerator Animation()
	{
		int counter = 0;
		while (counter <= _textContent.Length)
		{
			text.text = _textContent.Substring(0, counter);
			counter++;

			// The sprite advances every third character: counter 3 picks sprites[1] and counter 6
			// picks sprites[2], wrapping by count.
			if (image && counter % 3 == 0)
			{
				image.sprite = sprites[(counter / 3) % sprites.Count];
			}
			if (counter > _textContent.Length)
			{
				SetDefaultSprite();
				isAnimating = false;
				yield break;
			}
			
			bool nextSentence = false;
			// Characters wait 0.01 to 0.03 seconds each, plus 0.15 seconds right after ". ", "! "
			// or "? ".
			if (counter + 2 < _textContent.Length && counter > 1)
			{
				string puncationMarks = _textContent.Substring(counter - 2, 2);
				nextSentence = puncationMarks == ". " || puncationMarks == "! " || puncationMarks == "? ";
			}
			
			yield return new WaitForSeconds(0.01f + UnityEngine.Random.Range(0.0f, 0.02f) + (nextSentence ? 0.15f : 0));
		}
	}
	
	public void Rush()
	{
		if (isAnimating)
		{
			StopCoroutine(_animationCoroutine);
			text.text = _textContent;
			SetDefaultSprite();
			isAnimating = false;
		}
	}
	
	public void SetSprites(params Sprite[] args)
	{
		sprites = new List<Sprite>();
		sprites.AddRange(args);
		SetDefaultSprite();
	}

	private void SetDefaultSprite()
	{
		if (image)
		{
			image.sprite = (sprites != null && sprites.Count > 0) ? sprites[0] : null;
		}
	}

	private void Prepare()
	{
		Color baseColor = text.color;
		baseColor.a = 0;
		text.color = baseColor;
		text.enableAutoSizing = true;
		text.text = _textContent;
		RunNextFrame(() =>
		{
			text.enableAutoSizing = false;
			text.text = null;
			
			baseColor.a = 1;
			text.color = baseColor;
			
			if (this._animationCoroutine != null)
				StopCoroutine(_animationCoroutine);

			this._animationCoroutine = StartCoroutine(Animation());
		});
	}
}
