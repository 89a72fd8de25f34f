/*
 * Runs an online two-player match against a server, across two scenes. In the menu, connect asks
 * the server for a match and, if no opponent is waiting yet, polls every second until one joins.
 * The match details are then saved to PlayerPrefs and the match scene loads, where Awake reads
 * them back. In the match, players alternate turns: on its own turn this client shows its player
 * model, runs a 15-second countdown and uploads each shot. On the opponent's turn it polls the
 * server each second for their shot and replays it on the ball, with round counting and forfeits
 * going through target.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MultiplayerManager : MonoBehaviour
{
    private int playerNb;
    private int matchId;
    private string userId;
    private string selectedPlayer;
    private string opponentId;
    private string opponentPlayer;

    public TargetMultiplayer target;

    private GameObject player;

    public Text matchLoading;

    public Overlay overlay;

    private bool canceled;

    private int secondsLeft = 20;
    private bool waitingCountDownStarted;

    void Awake()
    {
        // These keys are written by loadMatchScene just before the match scene loads.
        userId = PlayerPrefs.GetString("userId");
        playerNb = PlayerPrefs.GetInt("MplayerNb");
        matchId = PlayerPrefs.GetInt("MmatchId");
        selectedPlayer = PlayerPrefs.GetString("MselectedPlayer");
        opponentId = PlayerPrefs.GetString("MopponentId");
        opponentPlayer = PlayerPrefs.GetString("MopponentPlayer");
    }

    public void connect()
    {
        canceled = false;
        overlay.gameObject.SetActive(true);
        overlay.show();
        matchLoading.gameObject.SetActive(true);
        matchLoading.text = LanguageManager.lang.preparing_match;
        // The player model is the entry of the comma-separated players list at the index saved
        // under p.
        selectedPlayer = PlayerPrefs.GetString("players").Split(',')[PlayerPrefs.GetInt("p")];
        StartCoroutine(findMatch());
    }

    private IEnumerator findMatch()
    {
        // onCancel stops the search and its polling in checkPlayer2.
        if (!canceled)
        {
            WWW www = new WWW("http://dallano.example/FreeKickKings/funcs/Multiplayer.php?op=find&idUser=" + userId + "&selectedPlayer="+ selectedPlayer);

            yield return www;

            if (string.IsNullOrEmpty(www.error))
            {
                // Reply fields, separated by *, are player number, match id, opponent's player
                // model and match parameters.
                string[] data = www.text.Split('*');
                playerNb = int.Parse(data[0]);
                matchId = int.Parse(data[1]);
                PlayerPrefs.SetString("multiParams", data[3]);

                // Number 2 means an opponent was already waiting, so the match can start at once.
                if (playerNb == 2)
                {
                    opponentPlayer = data[2];
                    loadMatchScene();
                }
                else
                {
                    matchLoading.text = LanguageManager.lang.finding_opponent;
                    StartCoroutine(checkPlayer2());
                }
            }
            else
            {
                Toast.show(LanguageManager.lang.error_internet);
                overlay.hide();
                matchLoading.gameObject.SetActive(false);
            }
        }

    }

    private IEnumerator checkPlayer2()
    {
        yield return new WaitForSeconds(1);

        WWW www = new WWW("http://dallano.example/FreeKickKings/funcs/Multiplayer.php?op=checkPlayer2&idMatch=" + matchId);

        yield return www;

        if (string.IsNullOrEmpty(www.error))
        {
            // Only replies longer than two characters are parsed; a shorter reply ends polling
            // without a message.
            if (www.text.Length > 2)
            {
                string[] data = www.text.Split('*');

                // An opponent id of 0 means nobody has joined yet, and polling continues in a
                // freshly started coroutine.
                if (data[0] == "0")
                {
                    StartCoroutine(checkPlayer2());
                }
                else
                {
                    opponentId = data[0];
                    matchId = int.Parse(data[1]);
                    opponentPlayer = data[2];
                    loadMatchScene();
                }
            }
        }
        else
        {
            Toast.show(LanguageManager.lang.error_internet);
            overlay.hide();
            matchLoading.gameObject.SetActive(false);
        }
    }


    public void OnMatchStart()
    {
        setAvatar(userId, true);
        setAvatar(opponentId, false);

        // Player 1 shoots first.
        if (playerNb == 1)
        {
            takeTurn();
        }
        else
        {
            leaveTurn();
        }

    }

    private void takeTurn()
    {
        target.ImShooting = true;
        target.turnIndicator.SetActive(true);
        target.oppTurnIndicator.SetActive(false);
        target.ball.setPlayable(true);

        // Any previous model is destroyed, so only one sits under the ball container.
        if (player != null)
        {
            Destroy(player);
        }

        player = Instantiate(Resources.Load<GameObject>("players/" + selectedPlayer));
        player.transform.SetParent(target.ballContainer.transform, false);

        secondsLeft = 15;
        // countDown runs every second from one second on, and onMyShot stops it once this player
        // shoots.
        InvokeRepeating("countDown", 1, 1);

    }

    private void leaveTurn()
    {
        target.ImShooting = false;
        target.turnIndicator.SetActive(false);
        target.oppTurnIndicator.SetActive(true);
        target.ball.setPlayable(false);

        if (player != null)
        {
            Destroy(player);
        }

        player = Instantiate(Resources.Load<GameObject>("players/" + opponentPlayer));
        player.transform.SetParent(target.ballContainer.transform, false);

        StartCoroutine(waitForOppShot());

    }

    public void onShot()
    {
        if (target.ImShooting)
        {

            // shotNb is 4 minus the shots left, so 3 left gives shot 1; the score uses the
            // invariant culture so its decimal separator is a dot.
            string url = "http://dallano.example/FreeKickKings/funcs/Multiplayer.php?op=addShotData&idMatch=" + matchId +
                "&playerNb=" + playerNb + "&shotData=" + target.ball.getShotData() + "&score=" + target.LastShotScore.ToString(System.Globalization.CultureInfo.InvariantCulture) + "&shotNb=" + (4 - target.shotsLeft);
            WWW www = new WWW(url);
        }

    }

    public void onShotEnd()
    {
        // This is true when the shot that just ended was player 2's, which closes a round; only
        // then is a shot used up. Example: with shotsLeft at 2, the first round end lowers it to
        // 1, and the second shows the score panel instead of switching turns.
        if ((target.ImShooting && playerNb == 2) || (!target.ImShooting && playerNb == 1))
        {
            if (target.shotsLeft > 1)
            {
                target.shotsLeft--;
            }
            else
            {
                target.showScorePanel();
                return;
            }
        }

        switchTurn();
    }

    private void switchTurn()
    {
        if (target.ImShooting)
        {
            leaveTurn();
        }
        else
        {
            takeTurn();
        }
    }

    public void onGameEnd(float s, float o)
    {
        // A tie counts as a win for this client; nothing is sent on a loss.
        if (s >= o)
        {
            string url = "http://dallano.example/FreeKickKings/funcs/Multiplayer.php?op=setWinner&idMatch=" + matchId +
                 "&playerNb=" + playerNb + "&id=" + userId;
            WWW www = new WWW(url);
        }
    }

    public void onMyShot()
    {
        CancelInvoke("countDown");
    }

    private void countDown()
    {

        // Starting from 15, the warning appears after ten ticks, and the automatic shot fires on
        // the tick after the count reaches 0.
        if (secondsLeft > 0)
        {
            secondsLeft--;
        }
        else
        {
            onCountDownEnd();
        }

        if (secondsLeft == 5)
        {
            target.countdownWarning.SetActive(true);
        }

    }

    private void onCountDownEnd()
    {
        CancelInvoke("countDown");
        // When time runs out, a fixed shot is played so the turn still ends.
        target.ball.remoteShot("(10,10,50)*0.2*(0,0,0)");
    }

    public void onCancel()
    {
        string url = "http://dallano.example/FreeKickKings/funcs/Multiplayer.php?op=cancel&idMatch=" + matchId;
        WWW www = new WWW(url);
        overlay.hide();
        matchLoading.gameObject.SetActive(false);
        // canceled only guards the start of findMatch; StopAllCoroutines is what halts a search or
        // poll already running.
        canceled = true;
        StopAllCoroutines();
    }

    private IEnumerator waitForOppShot()
    {

        // The 30-second forfeit timer is armed once per wait, not once per poll, and is disarmed
        // when a shot arrives.
        if (!waitingCountDownStarted)
        {
            waitingCountDownStarted = true;
            Invoke("waitingCountdown", 30);
        }


        yield return new WaitForSeconds(1);

        string url = "http://dallano.example/FreeKickKings/funcs/Multiplayer.php?op=checkOppShot&idMatch=" + matchId + 
            "&playerNb=" + playerNb + "&turn=" + (4-target.shotsLeft);
        WWW www = new WWW(url);

        yield return www;

        if (string.IsNullOrEmpty(www.error))
        {
            // An empty reply means the opponent has not shot yet.
            if(string.IsNullOrEmpty(www.text))
            { 
                StartCoroutine(waitForOppShot());
            }
            else
            {
                waitingCountDownStarted = false;
                CancelInvoke("waitingCountdown");
                target.ball.remoteShot(www.text);
            }

        }
        else
        {
            onConnectionProblem();
        }
    }

    private void waitingCountdown()
    {
        // CancelInvoke with no name cancels every pending Invoke on this component, countDown
        // included.
        CancelInvoke();
        Toast.show("Your opponent left the game");
        target.oppForfeit();
    }

    private void onConnectionProblem()
    {
        CancelInvoke();
        Toast.show("Internet Connection Lost");
        target.forfeit();
    }

    private void setAvatar (string id,bool mine)
    {
            getAvatarOnline(id, mine);
    }

    private void getAvatarOnline(string id, bool mine)
    {
        // With redirect=false, the Graph API returns JSON whose data.url is the picture's address,
        // and that address is then downloaded.
        FB.API(id + "/picture?redirect=false&height=64&width=64", HttpMethod.GET, delegate (IGraphResult result)
        {
            if (result.Error == null)
            {

                IDictionary dict = result.ResultDictionary["data"] as IDictionary;
                string avatarUrl = dict["url"].ToString();
                WWW www = new WWW(avatarUrl);
                StartCoroutine(getAvatarFromServer(www, id, mine));
            }
        });
    }

    private IEnumerator getAvatarFromServer(WWW www, string id, bool mine)
    {
        yield return www;
         Texture2D tex = new Texture2D(64, 64, TextureFormat.RGB24, false);
        // LoadImageIntoTexture resizes the texture to the downloaded image, so the sprite
        // rectangle below uses the texture's final size.
        www.LoadImageIntoTexture(tex);

        if (mine)
        {
            target.myAvatar.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.zero);
        }
        else
        {
            target.oppAvatar.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.zero);
        }
    }

    private void loadMatchScene()
    {
        PlayerPrefs.SetInt("MplayerNb", playerNb);
        PlayerPrefs.SetInt("MmatchId", matchId);
        PlayerPrefs.SetString("MselectedPlayer", selectedPlayer);
        PlayerPrefs.SetString("MopponentId", opponentId);
        PlayerPrefs.SetString("MopponentPlayer", opponentPlayer);
        SceneManager.LoadScene("multiplayerScene");
    }

    public void onUpdateClick()
    {
        Application.OpenURL("market://details?id=com.dallano.FreeKickKings");
    }

}
