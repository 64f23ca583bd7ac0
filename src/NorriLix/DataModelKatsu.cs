using UnityEngine;
using System;
using System.Collections.Generic;
#if UNITY_IOS 
using UnityEngine.iOS;
#endif


using Newtonsoft.Json;

namespace NorriLix
{
    public class AdConfig : Config
    {
        [Serializable]
        public class AdPlatform
        {
            public AdMobUnit adMob = new AdMobUnit();
        }

        [Serializable]
        public class AdMobUnit
        {
            public string adUnit;
        }

        public AdPlatform iOS = new AdPlatform();
        public AdPlatform android = new AdPlatform();
    }

    public class CloudConfig : Config
    {
        [Serializable]
        public class ParsePlatform
        {
            public string server = "";
            public string applicationID = "";
            public string restApiKey = "";
        }

        [Serializable]
        public class FirebasePlatform
        {
            public string projectId = "";
            public string secret = "";
        }

        public ParsePlatform parse = new ParsePlatform();
        public FirebasePlatform firebase = new FirebasePlatform();

    }

    public class PushConfig : Config
    {
        public string appId;
        public string GCMProjectId;
    }

    public class SocialConfig : Config
    {
        public int giftDelay;
        public string inviteMessage;
        public List<SocialObject> objects = new List<SocialObject>();
    }

    [Serializable]
    public class SocialObject
    {
        public string id;
        public string picture;
        public string link;
        public string name;
        public string caption;
        public string description;
    }



    public class Profile : KatsuObject
    {
   
        public Profile()
        {
        }
    }

    public class Config : KatsuObject
    {


        public Config()
        {
        }
    }

    public class AgentResponse
    {
        public bool succeeded;
        public object payload;
    }

    public class UserInfo
    {
        public string socialId;
        public string cloudId;
        public string firstName;
        public string lastName;
        public int score;
        public Texture2D picture = new Texture2D(0, 0);
    }

    public class RequestInfo
    {
        public string requestId;
        public string senderId;
        public string payload;
        public string firstName;
        public string lastName;
        public Texture2D picture = new Texture2D(0, 0);
    }

    public class DailyRewardProfile : Profile
    {
        public int totalDay;
        public long lastDaily;

    }

    public class HintConfig : Config
    {
          public List<HintData> stages;
    }

    [Serializable]
    public class HintData
    {

        [Serializable]
        public class Hint
        {
            public string nameAnim;
            public string message;
            public bool messageOnTopScreen;
        }
        public int stage;
        public List<Hint> hints;
    }

    public class PlayerProfile : Profile
    {
        public int candy = 0;
        public int candyPiece = 0;

        public List<string> storyScenes =  new List<string>();

        public bool guideGalleryWorld1 = false;
        public bool guideGalleryWorld2 = false;
        public bool guideGalleryWorld3 = false;

        public int openWorld2Anim = 0;
        public int openWorld3Anim = 0;

        public bool gameOver = false;

        public bool guideSendGift = false;
        public bool guideUI = false;
        public bool guideCalculateScore = false;
        public bool guideHint = false;
        
        public List<int> guideHintStages = new List<int>();
    }


    public class StageConfig : Config
    {
        public List<StageData> stages = new List<StageData>();
    }

    [Serializable]
    public class StageData
    {

        [Serializable]
        public class SkillData
        {
            public int obstacle;
            public int changeDirection;
            public int heater;
            public int cooler;
        }

        [Serializable]
        public class ScoreData
        {
            public int startScore;
            public int maxTime;
            public int bonusItemScore;
            public int maxTimeScore;
            public int maxSkillScore;
        }

        [Serializable]
        public class StarData
        {
            public int maxStarScore;
            public float starScoreReducePerSec;
            public int starScoreReduceWhenUseSkill;
            public int twoStarScore;
            public int threeStarScore;
        }

        public int stage;
        public string stageName;
        public string storySceneName;
        public string afterStorySceneName;
        public string tutorialSceneName;
        public bool showGalleryAfterPlay;
        public string sceneName;
        public int amountWater;
        public SkillData skill;
        public ScoreData score;
        public StarData star;
        public int requiresStar;
    }

    public class StageProfile : Profile
    {
        public List<StageProfileData> stages;
    }

    [Serializable]
    public class StageProfileData
    {
        public int stage;
        public int score;
        public int star;
        public bool bonus;
        public int hints;
    }

    public class TutorialConfig : Config{
        public List<TutorialData> stages;
    }

    [Serializable]
    public class TutorialData
    {
        public int stage;
        public string nameAnim;
        public string message;
    }

    public class TutorialProfile : Profile
    {
        public List<string> tutorialLearnedScene = new List<string>();
    }
}
