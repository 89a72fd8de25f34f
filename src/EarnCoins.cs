/*
 * Runs the earn-coins panel: a once-per-day coin claim, rewarded video and offer wall through the
 * Fyber plugin, and a check whether the player now covers a pending cost. Awake starts Fyber and
 * subscribes to its static callbacks, and OnDestroy removes them. A finished ad triggers a
 * virtual-currency request, and any positive delta goes to coinsPanel.changeCoins.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using FyberPlugin;
using System;

public class EarnCoins : MonoBehaviour {

	private int dailyCoinsReward=10;
	private bool dailyCoinsUsed;

	private Animator anim;
	private Button dailyCoinsBtn;
	public CoinsPanel coinsPanel;
	public Overlay overlay;

	private int theCost;

	public UnityEvent gotTheNeededCoins;
	public UnityEvent DidntgotTheNeededCoins;

	private bool overlayShowedByMe;

	public GameObject loadingSpinner;

	public static string actualAdType;

	void Awake () {
		anim = GetComponent<Animator> ();

		String appId =  "YOUR_FYBER_APP_ID";
		Fyber.With(appId)
		.WithSecurityToken("YOUR_FYBER_SECURITY_TOKEN")
		.Start();

		
		FyberCallback.AdAvailable += OnAdAvailable;
        FyberCallback.AdFinished += OnAdFinished;
        FyberCallback.AdNotAvailable += OnAdNotAvailable;
        FyberCallback.RequestFail += OnRequestFail;
        FyberCallback.VirtualCurrencySuccess += OnCurrencyResponse;
        FyberCallback.VirtualCurrencyError += OnCurrencyErrorResponse;

		InstallReporter.Create(appId).Report();

		// The claim date is compared as a culture-formatted short date string, which allows one
		// claim per calendar day.
		if(PlayerPrefs.GetString("dailyCoins").Equals(DateTime.Today.ToShortDateString())){
			dailyCoinsUsed=true;
		}
	}
	
	void OnDestroy () {
		FyberCallback.AdAvailable -= OnAdAvailable;
		FyberCallback.AdFinished -= OnAdFinished;
		FyberCallback.AdNotAvailable -= OnAdNotAvailable;
		FyberCallback.RequestFail -= OnRequestFail;
		FyberCallback.VirtualCurrencySuccess -= OnCurrencyResponse;
		FyberCallback.VirtualCurrencyError -= OnCurrencyErrorResponse;
	}

	public void OnAdAvailable(Ad ad)
    {
		// For non-interstitial ads the spinner and the 15-second timeout end here; every available
		// ad is started.
		if(ad.AdFormat!=AdFormat.INTERSTITIAL){
			CancelInvoke("timeout");
			loadingSpinner.SetActive(false);
		}
		ad.Start();
    }
	
	public void OnAdFinished(AdResult result)
    {
		VirtualCurrencyRequester.Create().Request();
    }
	
	public void OnCurrencyResponse(VirtualCurrencyResponse response)
    {
		int coins = (int)response.DeltaOfCoins;
       if(coins>0){
		   coinsPanel.changeCoins(coins);
	   }
    }

    public void OnCurrencyErrorResponse(VirtualCurrencyErrorResponse vcsError)
    {
		
    }

    void OnAdNotAvailable(AdFormat adFormat)
    {
		if(adFormat!=AdFormat.INTERSTITIAL){
			Toast.show(LanguageManager.lang.error_internet);
			CancelInvoke("timeout");
			loadingSpinner.SetActive(false);
		}
    }
	
	void OnRequestFail(RequestError error)
    {
        // The click handlers set actualAdType; failures of the "int" type are not shown to the
        // player.
        if(!actualAdType.Equals("int")){
			CancelInvoke("timeout");
			Toast.show(LanguageManager.lang.error_internet);
			loadingSpinner.SetActive(false);
		}
    }

	public void show(int i=0){
		anim.Play ("earnCoinsShow");
		theCost=i;
		// The overlay is opened only if it is not already active, and overlayShowedByMe makes hide
		// close only an overlay this panel opened.
		if (!overlay.gameObject.activeInHierarchy) {
			overlay.gameObject.SetActive(true);
			overlay.show();
			overlayShowedByMe=true;
		}else{
			overlayShowedByMe=false;
		}
	}

	public void hide(){
		if (overlayShowedByMe) {
			overlay.hide();
		}
		anim.Play ("earnCoinsHide");
	}

	/// <summary>
	/// changeCoins saves the balance at once, so coins earned while the panel is open count here; a
	/// cost of 0 fires neither event.
	/// </summary>
	public void onCloseClick(){
		if(theCost>0){
			if(PlayerPrefs.GetInt("coins")>=theCost){
				gotTheNeededCoins.Invoke();
			}else{
				DidntgotTheNeededCoins.Invoke();
			}
		}
		hide ();
	}

	public void onDailyCoinsClick(){
		if(!dailyCoinsUsed){
			// Saving today's date before paying keeps a second click from paying again, even after
			// a restart.
			PlayerPrefs.SetString("dailyCoins",DateTime.Today.ToShortDateString());
			coinsPanel.changeCoins(dailyCoinsReward);
			dailyCoinsUsed=true;
			Facebook.Unity.FB.LogAppEvent("retryDailyCoinsUse");
		}else{
			Toast.show(LanguageManager.lang.already_claimed);
		}
	}

	public void onWatchVideoClick(){
		actualAdType="vid";
		RewardedVideoRequester.Create().Request();
		loadingSpinner.SetActive(true);
		// timeout shows the internet error unless an ad callback cancels it first.
		Invoke("timeout",15f);
	}

	public void onCompleteOfferClick(){
		actualAdType="ofw";
		OfferWallRequester.Create().Request();
	}

	void timeout(){
		loadingSpinner.SetActive(false);
		Toast.show(LanguageManager.lang.error_internet);
	}
}
