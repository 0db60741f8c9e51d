/// <summary>
/// Addresses and switches the server gives for this client: store page, web pages, bulletin board.
/// </summary>
public class daEnvironment
{
	public int limit_request_fail;		// automatic retries before the error window
	public string market_url;
	public string market_name;
	public string cs_url;
	public string faq_url;
	public string official_web_url;
	public string event_sdk_url;
	public int flag_bbs_button;			// 1: show the bulletin board button
	public string bbs_link_url;
	public int type_bbs_link_url;		// 1: the link carries a ticket to fill in
	public int mode_browser;			// 0: outside browser, else the in-game view
}
