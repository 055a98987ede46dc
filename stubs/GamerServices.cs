// Stand-in for the console's Microsoft.Xna.Framework.GamerServices (sign-in, marketplace and
// system guide), which cannot be had here. Only the members the game calls. It answers unpaid:
// the game stays a trial unless a test's own call ends it, the marketplace buys nothing and
// nobody is signed in unless a test signs someone in. The guide's message box and keyboard run
// on the console: they print the question and read the answer from standard input on a worker
// thread, so the game keeps running; end of input counts as cancelled.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum MessageBoxIcon { None, Error, Warning, Alert }

    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game) { }
    }

    public class GamerPrivileges
    {
        public bool AllowPurchaseContent { get; internal set; }
    }

    public class Gamer
    {
        public string Gamertag { get; internal set; }
        public static SignedInGamerCollection SignedInGamers { get; } = new SignedInGamerCollection();
    }

    public class SignedInGamer : Gamer
    {
        public GamerPrivileges Privileges { get; } = new GamerPrivileges();
    }

    public class SignedInGamerCollection
    {
        readonly Dictionary<PlayerIndex, SignedInGamer> gamers = new Dictionary<PlayerIndex, SignedInGamer>();

        public SignedInGamer this[PlayerIndex index]
        {
            get { lock (gamers) return gamers.TryGetValue(index, out SignedInGamer gamer) ? gamer : null; }
            internal set { lock (gamers) { if (value == null) gamers.Remove(index); else gamers[index] = value; } }
        }
    }

    public static class Guide
    {
        static readonly object console = new object();
        static volatile bool isVisible;

        public static bool IsTrialMode { get; internal set; } = true;
        public static bool IsVisible { get { return isVisible; } }

        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
            Console.WriteLine("Guide: sign in ({0} pane(s)): there are no profiles to sign in with here.", paneCount);
        }

        public static void ShowMarketplace(PlayerIndex player)
        {
            Console.WriteLine("Guide: marketplace for {0}: nothing can be bought here; the game stays a trial.", player);
        }

        public static IAsyncResult BeginShowMessageBox(string title, string text, IEnumerable<string> buttons,
            int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            List<string> choices = new List<string>(buttons);
            string question = string.Format("Guide [{0}] {1}: {2}", icon, title, text);
            for (int i = 0; i < choices.Count; i++)
                question += string.Format("\n  {0}) {1}", i + 1, choices[i]);
            return Ask(question + "\nAnswer with a number or a button's text:", answer =>
            {
                if (answer == null) return (int?)null;
                int index = choices.FindIndex(c => c.Equals(answer.Trim(), StringComparison.OrdinalIgnoreCase));
                if (index < 0 && int.TryParse(answer.Trim(), out int number) && number >= 1 && number <= choices.Count)
                    index = number - 1;
                return index < 0 ? (int?)null : index;
            }, callback, state);
        }

        public static int? EndShowMessageBox(IAsyncResult result)
        {
            return ((Task<object>)result).Result as int?;
        }

        public static IAsyncResult BeginShowKeyboardInput(PlayerIndex player, string title, string description,
            string defaultText, AsyncCallback callback, object state)
        {
            return Ask(string.Format("Guide keyboard for {0}: {1} ({2}) [{3}]:", player, title, description, defaultText),
                answer => answer, callback, state);
        }

        public static string EndShowKeyboardInput(IAsyncResult result)
        {
            return ((Task<object>)result).Result as string;
        }

        // One question at a time: the answer is read on a worker thread while IsVisible stays
        // true, and the guide is closed before the callback runs, as the game's callbacks expect.
        static IAsyncResult Ask(string question, Func<string, object> answer, AsyncCallback callback, object state)
        {
            TaskCompletionSource<object> result = new TaskCompletionSource<object>(state);
            isVisible = true;
            Thread reader = new Thread(() =>
            {
                lock (console)
                {
                    isVisible = true;
                    Console.WriteLine(question);
                    string line = Console.In.ReadLine();
                    isVisible = false;
                    result.SetResult(answer(line));
                }
                if (callback != null)
                    callback(result.Task);
            });
            reader.IsBackground = true;
            reader.Start();
            return result.Task;
        }
    }
}
