using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using UnityEngine;

/// <summary>
/// Keeps the player's progress as JSON in a file under Application.persistentDataPath: coins,
/// keys, unlocks and equips, the agreement and revive flags, best score, the revive and earn
/// counters, the free-gift timer, the tutorial flag and the mutes. A missing or unreadable file
/// gives the defaults.
/// </summary>
public static class SaveLoadManager
{
    private static string path { get { return Path.Combine(Application.persistentDataPath, "save.json"); } }

    /// <summary>
    /// BoostBadgeEquipable is [Serializable]; honouring that attribute makes Json.NET write all its
    /// fields, private ones included, so a reloaded badge keeps its charge time and uses. Lists
    /// read from the file replace the defaults instead of being appended to them.
    /// </summary>
    private static readonly JsonSerializerSettings settings = new JsonSerializerSettings
    {
        ContractResolver = new DefaultContractResolver { IgnoreSerializableAttribute = false },
        ObjectCreationHandling = ObjectCreationHandling.Replace,
        Converters = { new StringEnumConverter() },
        Formatting = Formatting.Indented
    };

    /// <summary>
    /// Set while a save is read and applied: a badge rebuilt from the file saves from its
    /// constructor, which must not overwrite the file half way.
    /// </summary>
    private static bool loading;

    /// <summary>
    /// The file's contents; the initial values are the defaults of a new player.
    /// </summary>
    private class SaveData
    {
        public uint CoinCount;
        public int KeyCount;
        public List<Skin> UnlockedSkins = new List<Skin>();
        public List<Trail> UnlockedTrails = new List<Trail>();
        public List<BoostBadgeEquipable> UnlockedBadges = new List<BoostBadgeEquipable>();
        public Skin CurrentSkin;
        public Trail CurrentTrail;
        public BoostBadge? CurrentBoostBadge;
        public bool HasSeenAgreement;
        public bool HasSeenFirstReviveOpp;
        public bool HideBuyPrizeOverlay;
        public uint BestScore;
        public int RoundsSinceLastReviveOpportunity;
        public int RoundsSinceLastEarnOpportunity;
        public DateTime TimeSinceLastFreeGift = DateTime.UtcNow;
        public int FreeGiftWaitTier;
        public bool GenerateTutorial = true;
        public bool SfxMuted;
        public bool MusicMuted;
    }

    public static void Save()
    {
        if (loading)
        {
            return;
        }

        var data = new SaveData
        {
            CoinCount = Player.CoinCount,
            KeyCount = Player.KeyCount,
            UnlockedSkins = Player.OwnedSkins,
            UnlockedTrails = Player.OwnedTrails,
            UnlockedBadges = Player.OwnedBadges,
            CurrentSkin = Player.CurrentSkin,
            CurrentTrail = Player.CurrentTrail,
            CurrentBoostBadge = Player.CurrentBoostBadge != null ? Player.CurrentBoostBadge.Type : (BoostBadge?)null,
            HasSeenAgreement = Player.HasSeenAgreement,
            HasSeenFirstReviveOpp = Player.HasSeenFirstReviveOpp,
            HideBuyPrizeOverlay = Player.HideBuyPrizeOverlay,
            BestScore = ScoreManager.BestScore,
            RoundsSinceLastReviveOpportunity = BGameStateManager.RoundsSinceLastReviveOppurtunty,
            RoundsSinceLastEarnOpportunity = GiftSpawner.RoundsSinceLastEarnOpportunity,
            TimeSinceLastFreeGift = GiftSpawner.TimeSinceLastFreeGift,
            FreeGiftWaitTier = GiftSpawner.FreeGiftWaitTier,
            GenerateTutorial = ChunkGenerator.GenerateTutorial,
            SfxMuted = BAudioManager.SfxMuted,
            MusicMuted = BAudioManager.MusicMuted
        };

        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(path, JsonConvert.SerializeObject(data, settings));

        // The environment achievements earned since (BInputManager relies on this save at the end of a
        // world transition to keep them), added to those already kept so none is lost before sign-in.
        GameCenterSaveLoadManager.Load();
        GameCenterSaveLoadManager.Save();
    }

    public static void Load()
    {
        loading = true;
        try
        {
            SaveData data = null;
            if (File.Exists(path))
            {
                try
                {
                    data = JsonConvert.DeserializeObject<SaveData>(File.ReadAllText(path), settings);
                }
                catch (Exception e)
                {
                    Debug.LogWarning("Save file unreadable, using defaults: " + e.Message);
                }
            }
            apply(data ?? new SaveData());
        }
        finally
        {
            loading = false;
        }
    }

    public static void SaveDefaultValues()
    {
        apply(new SaveData());
        Save();
    }

    private static void apply(SaveData _data)
    {
        // The default skin and trail are always owned; a badge type is kept once, since the
        // collection looks badges up with SingleOrDefault.
        List<Skin> skins = _data.UnlockedSkins ?? new List<Skin>();
        if (!skins.Contains(default(Skin))) { skins.Insert(0, default(Skin)); }
        List<Trail> trails = _data.UnlockedTrails ?? new List<Trail>();
        if (!trails.Contains(default(Trail))) { trails.Insert(0, default(Trail)); }
        List<BoostBadgeEquipable> badges = (_data.UnlockedBadges ?? new List<BoostBadgeEquipable>())
            .Where(b => b != null).GroupBy(b => b.Type).Select(g => g.First()).ToList();

        Player.CoinCount = _data.CoinCount;
        Player.KeyCount = _data.KeyCount;
        Player.UnlockedSkins = skins;
        Player.UnlockedTrails = trails;
        Player.UnlockedBadges = badges;
        Player.CurrentSkin = skins.Contains(_data.CurrentSkin) ? _data.CurrentSkin : default(Skin);
        Player.CurrentTrail = trails.Contains(_data.CurrentTrail) ? _data.CurrentTrail : default(Trail);
        Player.CurrentBoostBadge = badges.FirstOrDefault(b => b.Type == _data.CurrentBoostBadge);
        Player.HasSeenAgreement = _data.HasSeenAgreement;
        Player.HasSeenFirstReviveOpp = _data.HasSeenFirstReviveOpp;
        Player.HideBuyPrizeOverlay = _data.HideBuyPrizeOverlay;
        ScoreManager.BestScore = _data.BestScore;
        BGameStateManager.RoundsSinceLastReviveOppurtunty = _data.RoundsSinceLastReviveOpportunity;
        GiftSpawner.RoundsSinceLastEarnOpportunity = _data.RoundsSinceLastEarnOpportunity;
        GiftSpawner.TimeSinceLastFreeGift = _data.TimeSinceLastFreeGift;
        GiftSpawner.FreeGiftWaitTier = Mathf.Clamp(_data.FreeGiftWaitTier, 0, GiftSpawner.HoursTillFreeGift.Length - 1);
        ChunkGenerator.GenerateTutorial = _data.GenerateTutorial;
        BAudioManager.SfxMuted = _data.SfxMuted;
        BAudioManager.MusicMuted = _data.MusicMuted;
    }
}
