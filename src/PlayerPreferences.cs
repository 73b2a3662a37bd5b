/*
 * Holds player preferences: rating prompt attempts, whether the player ever logged into Facebook,
 * and which rewarded social pages were liked. WriteState writes the fields in a fixed order, and
 * ReadState reads them back in that same order. Each read names a save version and a fallback
 * value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PlayerPreferences : SerializableObject
{
    private int _askForRatingAttempts;
    private bool _wasEverLoggedToFacebook;
    private List<SocialLike> _socialLikes;

    /// <summary>
    /// The order of this list sets the order of the liked flags in the save data. Reordering or
    /// inserting entries would attach saved flags to the wrong pages.
    /// </summary>
    public PlayerPreferences()
    {
        _socialLikes = new List<SocialLike>();
        _socialLikes.Add(new SocialLike(SocialAdType.Facebook, Utils.FACEBOOK_PAGE, new ProductCount(typeof(Gems), 1)));
        _socialLikes.Add(new SocialLike(SocialAdType.Twitter, Utils.TWITTER_PAGE, new ProductCount(typeof(Coins), 200)));
        _socialLikes.Add(new SocialLike(SocialAdType.Instagram, Utils.INSTAGRAM_PAGE, new ProductCount(typeof(Coins), 150)));
        _socialLikes.Add(new SocialLike(SocialAdType.Reddit, Utils.REDDIT_PAGE, new ProductCount(typeof(Coins), 200)));
        _socialLikes.Add(new SocialLike(SocialAdType.Discord, Utils.DISCORD_PAGE, new ProductCount(typeof(Experience), 100)));
    }

    public void ReadState(StateReader reader)
    {
        _askForRatingAttempts = reader.ReadAfterVersion<int>(StateSaveVersions.VERSION_1011_ASK_FOR_RATING, 0);
        _wasEverLoggedToFacebook = reader.ReadAfterVersion<bool>(StateSaveVersions.VERSION_1016_FACEBOOK_CONNECT_REWORK, false);

        // The stored count must not exceed the five entries built in the constructor. With the
        // fallback of 4, the Discord entry keeps its unliked state.
        var count = reader.ReadAfterVersion<int>(1030, 4);
        for (int i = 0; i < count; i++)
        {
            // Flag i goes to list entry i, matching the order in which WriteState wrote it.
            _socialLikes[i].liked = reader.ReadAfterVersion<bool>(1030, false);
        }
    }

    public void WriteState(ES2Writer writer)
    {
        writer.Write(_askForRatingAttempts);
        writer.Write(_wasEverLoggedToFacebook);

        // The count is written before the flags so that ReadState knows how many flags follow.
        writer.Write(_socialLikes.Count);
        foreach (var sl in _socialLikes)
        {
            writer.Write(sl.liked);
        }
    }

    public enum SocialAdType
    {
        Facebook,
        Instagram,
        Reddit,
        Twitter,
        Discord
    }

    public class SocialLike
    {
        public SocialAdType adType;
        public bool liked;
        public string url;
        public ProductCount reward;

        public SocialLike(SocialAdType adType, string url, ProductCount reward)
        {
            this.adType = adType;
            this.url = url;
            this.reward = reward;
        }
    }

    public List<SocialLike> GetUnlikedSocials()
    {
        // Returns a new list, so changing that list does not change the stored likes.
        return _socialLikes.Where(sl => !sl.liked).ToList();
    }

    public bool mayAskForRating
    {
        // Once the attempt counter reaches the maximum in Values, the player is no longer asked.
        get { return _askForRatingAttempts < Values.ASK_FOR_RATING_ATTEMPTS_MAX; }
    }

    public int askForRatingAttempts
    {
        get { return _askForRatingAttempts; }
        set { _askForRatingAttempts = value; }
    }

    public bool wasEverLoggedToFacebook
    {
        get { return _wasEverLoggedToFacebook; }
        set { _wasEverLoggedToFacebook = value; }
    }
}
