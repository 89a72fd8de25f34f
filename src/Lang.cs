/*
 * Holds one language's interface texts as public string fields, filled from a JSON object by
 * LitJson's JsonMapper. Scenes.Register builds the English instance this way from the "langs/en"
 * text asset.
 */
using LitJson;

/// <summary>
/// The texts of one language, read by LanguageManager from Resources/langs/CODE.json.
/// </summary>
public class Lang {

	/// <summary>
	/// The mapper matches JSON keys to these field names, so a renamed field or key no longer
	/// receives its text.
	/// </summary>
	public string earn_free_coins;
	public string get_coins;
	public string get_coins_panel_desc;
	public string free_coins_daily;
	public string watch_video;
	public string complete_offer;
	public string already_claimed;
	public string error_internet;
	public string music;
	public string sound_effects;
	public string ambient_sound;
	public string language;
	public string disconnect_txt;
	public string not_connected;
	public string send_invitations;
	public string invite_panel_desc;
	public string select_friends;
	public string support_us;
	public string feedback_title;
	public string feedback_desc;
	public string feedback_success;
	public string write_something;
	public string thankyou_like;
	public string thankyou_rate;
	public string ads;
	public string no_ads;
	public string ads_desc;
	public string an_hour;
	public string a_day;
	public string a_week;
	public string minutes;
	public string hours;
	public string resume;
	public string modemenu;
	public string mainmenu;
	public string banner;
	public string suggest;
	public string suggest_title;
	public string suggest_desc;
	public string confirm;
	public string not_enough;
	public string cancel;
	public string update_game;
	public string update_required;
	public string connect_to_see_challenges;
	public string connect_to_see_leaderboard;
	public string connection_required_challenges;
	public string connection_required_leaderboard;
	public string connection_required_DC;
	public string facebook_required_DC;
	public string facebook_required_Multi;
	public string no_challenges;
	public string no_my_challenges;
	public string challenge_sent;
	public string preparing_match;
	public string finding_opponent;

	/// <summary>
	/// ToObject creates a Lang and sets each field whose name matches a key. A field with no
	/// matching key keeps its null default.
	/// </summary>
	public static Lang CreateFromJSON(string json) {
		return JsonMapper.ToObject<Lang>(json);
	}
}
