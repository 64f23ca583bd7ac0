using System;
using System.Collections.Generic;
using UnityEngine;

namespace NorriLix
{
    /// <summary>
    /// Local data of the game: the configs and the profiles, each read from one JSON file in
    /// Resources named after its class (Resources/StageConfig.json, Resources/PlayerProfile.json...).
    /// A profile is one live instance for the whole run: loading and resetting copy the data into
    /// it (KatsuObject.Init), so the references others hold stay valid.
    /// </summary>
    public static class Local
    {
        static readonly Type[] configTypes =
        {
            typeof(StageConfig),
            typeof(HintConfig),
            typeof(TutorialConfig),
            typeof(SocialConfig),
            typeof(CloudConfig),
        };

        static readonly Type[] profileTypes =
        {
            typeof(StageProfile),
            typeof(PlayerProfile),
            typeof(TutorialProfile),
            typeof(DailyRewardProfile),
        };

        static readonly Dictionary<Type, Config> configs = new Dictionary<Type, Config>();
        static readonly Dictionary<Type, Profile> profiles = new Dictionary<Type, Profile>();
        // The resource JSON of each profile, which ResetProfileToResource puts back.
        static readonly Dictionary<Type, string> defaultProfiles = new Dictionary<Type, string>();

        /// <summary>
        /// The live profiles, in the order of profileTypes. The cloud agents save and load them by
        /// their type name.
        /// </summary>
        public static class ProfileKatsu
        {
            public static List<Profile> Objects { get; } = new List<Profile>();
        }

        /// <summary>
        /// Loads the configs (once per run, they do not change) and sets every profile to its
        /// resource defaults. Profiles made by an earlier call are reused.
        /// </summary>
        public static void Init()
        {
            foreach (var type in configTypes)
            {
                if (configs.ContainsKey(type))
                {
                    continue;
                }

                var config = (Config)Activator.CreateInstance(type);
                config.Init(ReadResource(type.Name));
                configs[type] = config;
            }

            foreach (var type in profileTypes)
            {
                defaultProfiles[type] = ReadResource(type.Name);

                Profile profile;
                if (!profiles.TryGetValue(type, out profile))
                {
                    profile = (Profile)Activator.CreateInstance(type);
                    profiles[type] = profile;
                    ProfileKatsu.Objects.Add(profile);
                }
                profile.Init(defaultProfiles[type]);
            }
        }

        public static T GetConfig<T>() where T : Config => Loaded<T, Config>(configs, "config");

        public static T GetProfile<T>() where T : Profile => Loaded<T, Profile>(profiles, "profile");

        static T Loaded<T, TBase>(Dictionary<Type, TBase> loaded, string kind) where T : TBase
        {
            if (loaded.Count == 0)
            {
                Init();
            }

            TBase value;
            if (!loaded.TryGetValue(typeof(T), out value))
            {
                throw new InvalidOperationException($"No {kind} {typeof(T).Name} in Resources.");
            }
            return (T)value;
        }

        /// <summary>
        /// Writes each profile's JSON to PlayerPrefs, one key per profile.
        /// </summary>
        public static void SaveProfile()
        {
            ProfileKatsu.Objects.ForEach(p =>
            {
                PlayerPrefs.SetString(Key(p.GetType()), p.GetJson());
                p.RefreshCode();
            });
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Reads the saved profiles back into the live instances. A profile never saved keeps what
        /// it holds (the resource defaults after Init).
        /// </summary>
        public static void LoadProfile()
        {
            ProfileKatsu.Objects.ForEach(p =>
            {
                var key = Key(p.GetType());
                if (PlayerPrefs.HasKey(key))
                {
                    p.Init(PlayerPrefs.GetString(key));
                }
            });
        }

        /// <summary>
        /// Puts the resource defaults back into the live profiles. What is saved in PlayerPrefs
        /// stays, so a later LoadProfile finds it again.
        /// </summary>
        public static void ResetProfileToResource()
        {
            ProfileKatsu.Objects.ForEach(p => p.Init(defaultProfiles[p.GetType()]));
        }

        static string Key(Type profileType)
        {
            return "local_" + profileType.Name;
        }

        static string ReadResource(string name)
        {
            var asset = Resources.Load<TextAsset>(name);
            if (asset == null || string.IsNullOrEmpty(asset.text))
            {
                throw new InvalidOperationException($"Resources/{name} is missing or empty.");
            }
            return asset.text;
        }
    }
}
