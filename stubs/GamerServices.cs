// Stand-in for XNA 4 Microsoft.Xna.Framework.GamerServices on Windows Phone 7 (Guide, gamer,
// achievements, leaderboards): offline, one local gamer, state kept only for this run.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum MessageBoxIcon { None, Alert }

    public static class Guide
    {
        // The Marketplace stand-in answers "not paid"; only a test may change this.
        public static bool SimulateTrialMode { get; set; } = true;
        public static bool IsTrialMode { get { return SimulateTrialMode; } }
        public static bool IsVisible { get; private set; }
        // The button the next message box answers with; null means its focus button. Used once.
        public static int? NextMessageBoxAnswer { get; set; }

        // Prints the box and answers at once, as a user confirming the default would.
        public static IAsyncResult BeginShowMessageBox(string title, string text, IEnumerable<string> buttons,
            int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            Console.WriteLine("[MessageBox] {0}: {1} [{2}]", title, text, string.Join(" | ", buttons));
            TaskCompletionSource<int?> box = new TaskCompletionSource<int?>(state);
            // The answer is never null, because a null NextMessageBoxAnswer falls back to
            // focusButton. So the cancelled box that makes the real EndShowMessageBox return null
            // never happens here.
            box.SetResult(NextMessageBoxAnswer ?? focusButton);
            NextMessageBoxAnswer = null;
            IsVisible = true;
            // The callback runs on this thread before Begin returns, and IsVisible is true only
            // meanwhile. The real Guide returns at once, keeps the box on screen, and calls back
            // later.
            try { if (callback != null) callback(box.Task); }
            finally { IsVisible = false; }
            return box.Task;
        }

        public static int? EndShowMessageBox(IAsyncResult result)
        {
            return ((Task<int?>)result).Result;
        }

        public static void ShowMarketplace(PlayerIndex player)
        {
            Console.WriteLine("[Marketplace] would open for {0}; nothing is bought", player);
        }
    }

    public class GamerServicesComponent : GameComponent
    {
        /// <summary>
        /// Does nothing on Update, unlike the XNA component, which pumps gamer services every
        /// frame.
        /// </summary>
        public GamerServicesComponent(Game game) : base(game) { }
    }

    public class GameUpdateRequiredException : Exception { }

    public class Gamer
    {
        public string DisplayName { get; internal set; }
        public static SignedInGamerCollection SignedInGamers { get; } = new SignedInGamerCollection();
    }

    public class SignedInGamerCollection : ReadOnlyCollection<SignedInGamer>
    {
        internal SignedInGamerCollection() : base(new List<SignedInGamer> { new SignedInGamer() }) { }
        public SignedInGamer this[PlayerIndex index] { get { return index == PlayerIndex.One ? Items[0] : null; } }
    }

    public class SignedInGamer : Gamer
    {
        List<Achievement> awarded = new List<Achievement>();

        internal SignedInGamer()
        {
            DisplayName = Environment.UserName;
            LeaderboardWriter = new LeaderboardWriter(this);
        }

        // No LIVE here: false, unless a test signs the gamer in.
        public bool IsSignedInToLive { get; set; }
        public LeaderboardWriter LeaderboardWriter { get; private set; }

        public IAsyncResult BeginAwardAchievement(string key, AsyncCallback callback, object state)
        {
            // Any key is accepted, and its Description, HowToEarn and GamerScore stay empty or 0.
            // XNA fills these from the title's achievement definitions.
            if (!awarded.Any(a => a.Name == key))
                awarded.Add(new Achievement { Name = key, IsEarned = true, EarnedDateTime = DateTime.Now });
            TaskCompletionSource<bool> done = new TaskCompletionSource<bool>(state);
            done.SetResult(true);
            if (callback != null) callback(done.Task);
            return done.Task;
        }

        public AchievementCollection GetAchievements()
        {
            return new AchievementCollection(awarded.ToList());
        }
    }

    public class Achievement
    {
        public string Name { get; internal set; }
        public string Description { get; internal set; } = "";
        public string HowToEarn { get; internal set; } = "";
        public int GamerScore { get; internal set; }
        public bool IsEarned { get; internal set; }
        public DateTime EarnedDateTime { get; internal set; }
    }

    public class AchievementCollection : ReadOnlyCollection<Achievement>
    {
        internal AchievementCollection(IList<Achievement> list) : base(list) { }
    }

    public enum LeaderboardKey { BestScoreLifeTime }

    public enum LeaderboardOutcome { None, Win }

    public struct LeaderboardIdentity
    {
        public LeaderboardKey Key;
        public static LeaderboardIdentity Create(LeaderboardKey key) { return new LeaderboardIdentity { Key = key }; }
    }

    public class LeaderboardEntry
    {
        public Gamer Gamer { get; internal set; }
        long rating;
        // BestScore holds the highest rating written for this gamer.
        public long Rating { get { return rating; } set { rating = value; if (value > Columns.GetValueInt64("BestScore")) Columns.SetValue("BestScore", value); } }
        public PropertyDictionary Columns { get; } = new PropertyDictionary();
    }

    public class PropertyDictionary
    {
        Dictionary<string, object> values = new Dictionary<string, object>();
        public void SetValue(string name, object value) { values[name] = value; }
        // A column never set reads as 0.
        public long GetValueInt64(string name)
        {
            object value;
            return values.TryGetValue(name, out value) ? Convert.ToInt64(value) : 0;
        }
    }

    public class LeaderboardWriter
    {
        // Every entry written in this run, per board.
        internal static Dictionary<LeaderboardKey, List<LeaderboardEntry>> Boards = new Dictionary<LeaderboardKey, List<LeaderboardEntry>>();
        Gamer gamer;

        internal LeaderboardWriter(Gamer gamer) { this.gamer = gamer; }

        public LeaderboardEntry GetLeaderboard(LeaderboardIdentity identity)
        {
            if (!Boards.ContainsKey(identity.Key)) Boards[identity.Key] = new List<LeaderboardEntry>();
            LeaderboardEntry entry = Boards[identity.Key].FirstOrDefault(e => e.Gamer == gamer);
            if (entry == null) Boards[identity.Key].Add(entry = new LeaderboardEntry { Gamer = gamer });
            return entry;
        }
    }

    public class LeaderboardReader
    {
        public ReadOnlyCollection<LeaderboardEntry> Entries { get; private set; }

        // The best pageSize entries written in this run; the pivot gamer does not move the page.
        public static LeaderboardReader Read(LeaderboardIdentity identity, Gamer pivot, int pageSize)
        {
            List<LeaderboardEntry> board;
            if (!LeaderboardWriter.Boards.TryGetValue(identity.Key, out board)) board = new List<LeaderboardEntry>();
            return new LeaderboardReader { Entries = board.OrderByDescending(e => e.Rating).Take(pageSize).ToList().AsReadOnly() };
        }
    }
}
