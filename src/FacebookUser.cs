/*
 * Holds a Facebook user's name, id, score and avatar. Only the avatar and score can change after
 * construction.
 */
using UnityEngine;

public class FacebookUser {
    private Sprite _avatar;
    private string _name;
    private string _id;
    private long _score;

    public FacebookUser(string name, string id, long score, Sprite avatar) {
        // Logs every construction, including each friend parsed from a score list.
        Debug.Log("Facebook user: " + name + " id: " + id + " score: " + score);
        this._avatar = avatar;
        this._name = name;
        this._id = id;
        // Scores of zero or below are stored as 1. For example, 0 becomes 1 and -5 becomes 1. The
        // score setter does not apply this rule.
        this._score = score <= 0 ? 1 : score;
    }

    public Sprite avatar {
        get { return _avatar; }
        set { _avatar = value; }
    }
    public string name { get { return _name; } }
    public long score {
        get { return _score; }
        set { _score = value; }
    }
    public string id { get { return _id; } }
}
