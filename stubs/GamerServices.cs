// Stand-in for Microsoft.Xna.Framework.GamerServices (Xbox LIVE sign-in, the marketplace and trial
// mode), which MonoGame does not have. It is not the service: nobody is ever signed in, no guide is
// ever open, nothing can be bought, and the game stays in trial mode.
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game)
        {
        }
    }

    public static class Guide
    {
        // Not bought. Nothing in the game sets this; only a test's own call may.
        private static bool isTrialMode = true;

        public static bool IsTrialMode
        {
            get { return isTrialMode; }
        }

        public static bool IsVisible
        {
            get { return false; }
        }

        public static void ShowMarketplace(PlayerIndex player)
        {
        }

        public static void ShowComposeMessage(PlayerIndex player, string text, object recipients)
        {
        }
    }

    public class SignedInGamer
    {
        public static readonly IList<SignedInGamer> SignedInGamers = new SignedInGamer[0];

        public PlayerIndex PlayerIndex { get; }

        public bool IsSignedInToLive { get; }
    }
}
