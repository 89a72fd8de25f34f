/*
 * Lets the player spend coins to hide ads for an hour, a day or a week. The end of that period is
 * kept as a date string under noAds. On start, any remaining time replaces the buy button with a
 * label showing the time left. Each purchase checks the coin balance, logs an app event, deducts
 * the coins, stores the new end and updates the label; with too few coins, the earn-coins panel
 * opens instead.
 */
using UnityEngine;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;
using System.Globalization;

public class NoAdsManager : MonoBehaviour
{
    public GameObject noAdsBtn;
    public GameObject remainingGO;
    public Text remainingTxt;

    public Overlay overlay;
    public Window noAdsWindow;
    public EarnCoins earnCoins;
    public CoinsPanel coinsPanel;

    void Start()
    {
        if(!PlayerPrefs.HasKey("lastAdShow"))
        {
            // On first run lastAdShow is set two minutes ahead; this class does not read it again.
            PlayerPrefs.SetString("lastAdShow", DateTime.UtcNow.AddMinutes(2).ToString(CultureInfo.InvariantCulture));
        }

        if(!PlayerPrefs.HasKey("noAds"))
        {
            // A first-run end time of now leaves no remaining time, so the buy button stays
            // visible.
            PlayerPrefs.SetString("noAds", DateTime.UtcNow.ToString(CultureInfo.InvariantCulture));
        }

        // Stored and parsed in the invariant culture; the text is read as local time but compared
        // with UtcNow.
        DateTime noAdsEnd = DateTime.Parse(PlayerPrefs.GetString("noAds"), CultureInfo.InvariantCulture);
        TimeSpan ts = noAdsEnd - DateTime.UtcNow;

        if(ts.TotalMinutes > 0)
        {
            noAdsBtn.SetActive(false);
            remainingGO.SetActive(true);

            // Both units round up: 59.2 minutes shows as 60 minutes, and 90 minutes shows as 2
            // hours.
            if (ts.TotalMinutes < 60)
            {
                remainingTxt.text = Mathf.CeilToInt((float)ts.TotalMinutes) + " " + LanguageManager.lang.minutes;
            }
            else
            {
                remainingTxt.text = Mathf.CeilToInt((float)ts.TotalHours) + " " + LanguageManager.lang.hours;
            }
        }

    }


    public void showPanel()
    {
        overlay.gameObject.SetActive(true);
        overlay.show();
        noAdsWindow.gameObject.SetActive(true);
        noAdsWindow.show();
    }

    public void onBuyHour()
    {
        // Prices are 200 coins for an hour, 1000 for a day and 10000 for a week.
        if (PlayerPrefs.GetInt("coins") >= 200)
        {
            onNoAdsEvent("hour");
            coinsPanel.changeCoins(-200);
            // The new end is counted from now and is not added to any time still remaining.
            PlayerPrefs.SetString("noAds", DateTime.UtcNow.AddHours(1).ToString(CultureInfo.InvariantCulture));
            noAdsBtn.SetActive(false);
            remainingGO.SetActive(true);
            // The label is set directly rather than recomputed from the stored end.
            remainingTxt.text = "60 " + LanguageManager.lang.minutes;

            overlay.hide();
            noAdsWindow.hide();
        }
        else
        {
            earnCoins.gameObject.SetActive(true);
            earnCoins.show(0);
        }
    }

    public void onBuyDay()
    {
        if (PlayerPrefs.GetInt("coins") >= 1000)
        {
            onNoAdsEvent("day");
            coinsPanel.changeCoins(-1000);
            PlayerPrefs.SetString("noAds", DateTime.UtcNow.AddDays(1).ToString(CultureInfo.InvariantCulture));
            noAdsBtn.SetActive(false);
            remainingGO.SetActive(true);
            remainingTxt.text = "24 " + LanguageManager.lang.hours;

            overlay.hide();
            noAdsWindow.hide();
        }
        else
        {
            earnCoins.gameObject.SetActive(true);
            earnCoins.show(0);
        }
    }

    public void onBuyWeek()
    {
        if (PlayerPrefs.GetInt("coins") >= 10000)
        {
            onNoAdsEvent("week");
            coinsPanel.changeCoins(-10000);
            PlayerPrefs.SetString("noAds", DateTime.UtcNow.AddDays(7).ToString(CultureInfo.InvariantCulture));
            noAdsBtn.SetActive(false);
            remainingGO.SetActive(true);
            remainingTxt.text = "168 " + LanguageManager.lang.hours;

            overlay.hide();
            noAdsWindow.hide();
        }
        else
        {
            earnCoins.gameObject.SetActive(true);
            earnCoins.show(0);
        }
    }

    public void onNoAdsEvent(string period)
    {
        // The period is sent as an app event parameter through the Facebook SDK.
        var eventParams = new Dictionary<string, object>();
        eventParams["period"] = period;
        FB.LogAppEvent("noAds", null, eventParams);
    }
}
