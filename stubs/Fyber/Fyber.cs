// Stand-in for the Fyber ad SDK (an ad service): no ad is available, unless the FYBER_REWARD setting gives a
// reward; then a requested ad is available, plays and finishes, and the next virtual currency request answers that
// many coins once. Callbacks come on the next frame, as the SDK's do.
using System;
using UnityEngine;

namespace FyberPlugin {

	public enum AdFormat { INTERSTITIAL, REWARDED_VIDEO, OFFER_WALL }

	public class Settings { }
	public class RequestError { public string Description; }
	public class AdResult { public AdFormat AdFormat; }
	public class VirtualCurrencyResponse { public double DeltaOfCoins; }
	public class VirtualCurrencyErrorResponse { public string Error; }

	public class Fyber {
		/// <summary>
		/// The app id and security token are ignored and Start starts nothing, while the SDK starts
		/// with them and contacts its service.
		/// </summary>
		public static Fyber With(string appId) => new Fyber();
		public Fyber WithSecurityToken(string securityToken) => this;
		public Settings Start() => new Settings();
	}

	public static class FyberCallback {
		public static event Action<Ad> AdAvailable;
		public static event Action<AdResult> AdFinished;
		public static event Action<AdFormat> AdNotAvailable;
		public static event Action<RequestError> RequestFail;
		public static event Action<VirtualCurrencyResponse> VirtualCurrencySuccess;
		public static event Action<VirtualCurrencyErrorResponse> VirtualCurrencyError;

		internal static int pendingCoins;
		static int reward => int.TryParse(Environment.GetEnvironmentVariable("FYBER_REWARD"), out int r) ? r : 0;

		internal static void Request(AdFormat format) => Engine.Post(() => {
			if (reward > 0) AdAvailable?.Invoke(new Ad { AdFormat = format });
			else AdNotAvailable?.Invoke(format);
		});

		internal static void Play(Ad ad) {
			Engine.Print("[fyber] " + ad.AdFormat + " plays");
			pendingCoins += reward;
			Engine.Post(() => AdFinished?.Invoke(new AdResult { AdFormat = ad.AdFormat }));
		}

		internal static void RequestCoins() => Engine.Post(() => {
			var r = new VirtualCurrencyResponse { DeltaOfCoins = pendingCoins };
			pendingCoins = 0;
			VirtualCurrencySuccess?.Invoke(r);
		});
	}

	public class Ad {
		public AdFormat AdFormat;
		public void Start() => FyberCallback.Play(this);
	}

	public class InstallReporter {
		public static InstallReporter Create(string appId) => new InstallReporter();
		/// <summary>
		/// Does nothing, where the SDK reports the install to the ad service.
		/// </summary>
		public void Report() { }
	}

	public class VirtualCurrencyRequester {
		public static VirtualCurrencyRequester Create() => new VirtualCurrencyRequester();
		public void Request() => FyberCallback.RequestCoins();
	}

	public class RewardedVideoRequester {
		public static RewardedVideoRequester Create() => new RewardedVideoRequester();
		public void Request() => FyberCallback.Request(AdFormat.REWARDED_VIDEO);
	}

	public class OfferWallRequester {
		public static OfferWallRequester Create() => new OfferWallRequester();
		public void Request() => FyberCallback.Request(AdFormat.OFFER_WALL);
	}
}
