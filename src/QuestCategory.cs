/*
 * Holds the task templates of one quest category and draws weighted random subsets of them.
 * AddTemplate keeps a running total of frequencies. RandomTemplates copies that total and lowers
 * it as templates are filtered out or drawn, so each weighted pick gets the sum of the remaining
 * candidates while templates are added only through AddTemplate.
 */
using System;
using System.Collections.Generic;

public class QuestCategory
{
    private string _name;
    private List<TaskTemplate> _templates = new List<TaskTemplate>();
    private float _totalFrequency;

    //===================================================================
    public QuestCategory(string name)
    {
        _name = name;
    }
    //===================================================================
    public void AddTemplate(TaskTemplate template)
    {
        _templates.Add(template);
        _totalFrequency += template.frequency;
    }
    //===================================================================
    public TaskTemplate GetTemplate(GameEvent.Type type)
    {
        return _templates.Find(t => t.action == type);
    }
    //===================================================================
    public List<TaskTemplate> RandomTemplates(Predicate<TaskTemplate> predicate, int maxCount)
    {
        List<TaskTemplate> randTemplates = new List<TaskTemplate>(_templates);
        float totalFreq = _totalFrequency;

        // Walking backwards lets RemoveAt drop filtered templates without skipping the next one.
        // Their frequencies also leave the total: frequencies 2, 3 and 5 with the 5 filtered out
        // leave 5.
        for (int i = randTemplates.Count - 1; i >= 0; i--)
        {
            if (!predicate(randTemplates[i]))
            {
                totalFreq -= randTemplates[i].frequency;
                randTemplates.RemoveAt(i);
            }
        }

        List<TaskTemplate> result = new List<TaskTemplate>();

        // Draws without replacement until maxCount is reached or the candidates run out; a
        // maxCount of zero or less returns an empty list.
        while (result.Count < maxCount && randTemplates.Count > 0)
        {
            TaskTemplate rand = randTemplates.RandomWithWeight(totalFreq, t => t.frequency);

            if (rand == null)
                break;

            // Removing the pick and its frequency keeps later draws weighted over the rest only.
            randTemplates.Remove(rand);
            totalFreq -= rand.frequency;

            result.Add(rand);
        }

        return result;
    }
    //===================================================================
    public string name
    {
        get { return _name; }
    }
    //===================================================================
    public List<TaskTemplate> templates
    {
        get { return _templates; }
    }
    //===================================================================
}
