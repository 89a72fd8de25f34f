/*
 * Offers two one-time coin rewards of 5 each, one for liking a page and one for rating the app,
 * and shows how many coins are still unclaimed. Claims are remembered as PlayerPrefs keys whose
 * presence alone counts, and rewardSum tracks the coins still on offer, choosing the 10 or 5 badge
 * or hiding it. A rating at dropdown index 0 or 1 opens the store page. Any other choice opens a
 * feedback form, and the rating reward is then granted only after that feedback is sent
 * successfully.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Facebook.Unity;
using System.Collections.Generic;

public class RateLike : MonoBehaviour
{
    public Window window;
    public Overlay overlay;

    public Dropdown dropdown;
    public Window feedbackWindow;
    public InputField field;

    public CoinsPanel coinsPanel;

    public GameObject likeRewardGO;
    public GameObject rateRewardGO;

    public Image rewardImg;
    public Sprite reward5;
    public Sprite reward10;

    private bool likeRewarded;
    private bool rateRewarded;
    private bool isRating;

    private int rewardSum;

    void Start()
    {
        // Example: with only the like claimed, rewardSum ends at 5 and the 5-coin badge shows;
        // with both claimed it is 0 and the badge hides.
        rewardSum = 10;
        likeRewarded = PlayerPrefs.HasKey("likeRewarded");
        rateRewarded = PlayerPrefs.HasKey("rateRewarded");

        if (likeRewarded)
        {
            likeRewardGO.SetActive(false);
            rewardSum -= 5;
        }

        if (rateRewarded)
        {
            rateRewardGO.SetActive(false);
            rewardSum -= 5;
        }

        if (rewardSum == 10)
        {
            rewardImg.sprite = reward10;
        }
        else if (rewardSum == 5)
        {
            rewardImg.sprite = reward5;
        }
        else
        {
            rewardImg.gameObject.SetActive(false);
        }

    }

    public void onButtonClick()
    {
        overlay.gameObject.SetActive(true);
        overlay.show();
        window.gameObject.SetActive(true);
        window.show();
    }

    public void onClose()
    {
        // Closing drops the rating flag, so feedback sent afterwards earns nothing.
        isRating = false;
        overlay.hide();
        window.hide();
    }

    public void onLikePage()
    {
        onLikeEvent();

        // The event and toast fire on every press, but coins are paid only once.
        Application.OpenURL("fb://page/YOUR_PAGE_ID");

        Toast.show(LanguageManager.lang.thankyou_like);

        if (!likeRewarded)
        {
            coinsPanel.changeCoins(5);
            PlayerPrefs.SetInt("likeRewarded", 1);
            likeRewarded = true;
            likeRewardGO.SetActive(false);

            rewardSum -= 5;

            // After one claim, 5 coins remain on offer; after both, none remain.
            if (rewardSum == 5)
            {
                rewardImg.sprite = reward5;
            }
            else
            {
                rewardImg.gameObject.SetActive(false);
            }
        }
    }

    public void onRate()
    { 
        // The dropdown's index is logged as is.
        onRateEvent(dropdown.value);

        if (dropdown.value < 2)
        {
            Application.OpenURL("market://details?id=com.dallano.FreeKickKings");

            Toast.show(LanguageManager.lang.thankyou_rate);

            if (!rateRewarded)
            {
                coinsPanel.changeCoins(5);
                PlayerPrefs.SetInt("rateRewarded", 1);
                rateRewarded = true;
                rateRewardGO.SetActive(false);

                rewardSum -= 5;

                if (rewardSum == 5)
                {
                    rewardImg.sprite = reward5;
                }
                else
                {
                    rewardImg.gameObject.SetActive(false);
                }
            }
        }
        else
        {
            // isRating marks that the feedback form came from a rating, which makes a successful
            // send pay the rating reward.
            isRating = true;
            window.hide();
            feedbackWindow.gameObject.SetActive(true);
            feedbackWindow.show();
        }

    }

    public void onFeedbackSend()
    {
        // An empty message is refused before any request is made.
        if (field.text.Length < 1)
        {
            Toast.show(LanguageManager.lang.write_something);
        }
        else
        {
            StartCoroutine(sendFeedbackCoroutine(field.text));
        }

    }

    private IEnumerator sendFeedbackCoroutine(string s)
    {
        // The message is URL-escaped so that any characters can go in the query string.
        WWW www = new WWW("http://dallano.example/FreeKickKings/funcs/feedback.php?msg=" + WWW.EscapeURL(s));

        yield return www;

        if (string.IsNullOrEmpty(www.error))
        {
            Toast.show(LanguageManager.lang.feedback_success);

            if (isRating)
            {
                if (!rateRewarded)
                {
                    coinsPanel.changeCoins(5);
                    PlayerPrefs.SetInt("rateRewarded", 1);
                    rateRewarded = true;

                    rateRewardGO.SetActive(false);

                    rewardSum -= 5;

                    if (rewardSum == 5)
                    {
                        rewardImg.sprite = reward5;
                    }
                    else
                    {
                        rewardImg.gameObject.SetActive(false);
                    }
                }

                isRating = false;
            }

            field.text = string.Empty;
            overlay.hide();
            feedbackWindow.hide();
        }
        else
        {
            // On failure the window stays open with the text.
            Toast.show(LanguageManager.lang.error_internet);
        }
    }

    private void onRateEvent(int stars)
    {
        var eventParams = new Dictionary<string, object>();
        eventParams["stars"] = stars;
        FB.LogAppEvent("rating", null, eventParams);
    }

    private void onLikeEvent()
    {
        FB.LogAppEvent("likedPage");
    }

}
