/*
 * A tabbed hints panel whose left and right buttons page through tabs and wrap around. The titles,
 * subtitles and content prefab names must be set with the chained setters before the panel applies
 * its object. ApplyObject shows one tab button per prefab, and each shown page reads its title and
 * subtitle at the same index.
 */
using UnityEngine;
using UnityEngine.UI;

public class PagedHintsPanel : TabbedPanel
{
    private string[] _titles;
    private string[] _subtitles;
	private string[] _contentPrefabs;
	private Text _subtitle;

    protected override void Awake()
    {
        base.Awake();
        _subtitle = transform.Find("Wrapper/Header").GetComponent<Text>();

		Utils.SetListener(transform.Find("Wrapper/RightButton").GetComponent<Button>().onClick, NextPage);
		Utils.SetListener(transform.Find("Wrapper/LeftButton").GetComponent<Button>().onClick, PreviousPage);
    }

	protected override void ApplyObject(object obj)
	{
		base.ApplyObject(obj);
		ApplyPageCount(_contentPrefabs.Length);
	}

	private void NextPage()
	{
		// With 3 pages, Next from page 2 goes to 0 and Previous from page 0 goes to 2.
		ShowTab((currentTab + 1) % _contentPrefabs.Length);
	}

	private void PreviousPage()
	{
		int tab = currentTab - 1;
		if (tab < 0)
			tab = _contentPrefabs.Length - 1;
		ShowTab(tab);
	}

	public PagedHintsPanel SetTitles(params string[] titles)
	{
		this._titles = titles;
        return this;
	}

    public PagedHintsPanel SetSubtitles(params string[] subtitles)
    {
        this._subtitles = subtitles;
        return this;
    }

	public PagedHintsPanel SetContentPrefabs(params string[] prefabs)
	{
		this._contentPrefabs = prefabs;
        return this;
	}

	private void ApplyPageCount(int count)
	{
		// Tab buttons beyond the page count are hidden, and the rest are shown.
		for (int i = 0; i < _tabs.buttonCount; i++)
            _tabs.GetButton(i).gameObject.SetActive(i < count);
	}

	protected override string GetContentPrefab(int tabIndex)
	{
        return _contentPrefabs[tabIndex];
	}

    protected override void OnContentViewShown(View view)
    {
        base.OnContentViewShown(view);
        // Titles and subtitles need at least as many entries as there are prefabs.
        SetTitle(_titles[currentTab]);
        _subtitle.text = _subtitles[currentTab];
    }

    public override bool IsInterruptingPanel()
    {
        return true;
    }

    public override bool IsPriorityPanel()
    {
        return true;
    }
}
