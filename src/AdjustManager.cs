/*
 * Holds one shared Adjust analytics event object per tracked in-game action and sends them through
 * the Adjust SDK. Start fills every static field, so a caller of trackAdjustEvent must run after
 * this component's Start, or the field it passes is still null. trackAdjustEvent can attach a yen
 * revenue amount before handing the event to Adjust.trackEvent.
 */
using UnityEngine;

public class AdjustManager : MonoBehaviour {
	/// <summary>
	/// Each tier is its own event object: four heart, nine crystal and eight evi fields, each
	/// matched by one construction in Start.
	/// </summary>
	public static com.adjust.sdk.AdjustEvent heart1;
	public static com.adjust.sdk.AdjustEvent heart2;
	public static com.adjust.sdk.AdjustEvent heart3;
	public static com.adjust.sdk.AdjustEvent heart4;

	public static com.adjust.sdk.AdjustEvent crystal1;
	public static com.adjust.sdk.AdjustEvent crystal2;
	public static com.adjust.sdk.AdjustEvent crystal3;
	public static com.adjust.sdk.AdjustEvent crystal4;
	public static com.adjust.sdk.AdjustEvent crystal5;
	public static com.adjust.sdk.AdjustEvent crystal6;
	public static com.adjust.sdk.AdjustEvent crystal7;
	public static com.adjust.sdk.AdjustEvent crystal8;
	public static com.adjust.sdk.AdjustEvent crystal9;

	public static com.adjust.sdk.AdjustEvent evi1;
	public static com.adjust.sdk.AdjustEvent evi2;
	public static com.adjust.sdk.AdjustEvent evi3;
	public static com.adjust.sdk.AdjustEvent evi4;
	public static com.adjust.sdk.AdjustEvent evi5;
	public static com.adjust.sdk.AdjustEvent evi6;
	public static com.adjust.sdk.AdjustEvent evi7;
	public static com.adjust.sdk.AdjustEvent evi8;

	/// <summary>
	/// Tutorial and stage milestone events, created in Start like the tiered ones.
	/// </summary>
	public static com.adjust.sdk.AdjustEvent tutorial;
	public static com.adjust.sdk.AdjustEvent stage50;
	public static com.adjust.sdk.AdjustEvent stage100;
	public static com.adjust.sdk.AdjustEvent stage150;

	// Use this for initialization
	void Start () {
		heart1 = new com.adjust.sdk.AdjustEvent ("HEART1_EVENT_TOKEN");
		heart2 = new com.adjust.sdk.AdjustEvent ("HEART2_EVENT_TOKEN");
		heart3 = new com.adjust.sdk.AdjustEvent ("HEART3_EVENT_TOKEN");
		heart4 = new com.adjust.sdk.AdjustEvent ("HEART4_EVENT_TOKEN");
		evi1 = new com.adjust.sdk.AdjustEvent ("EVI1_EVENT_TOKEN");
		evi2 = new com.adjust.sdk.AdjustEvent ("EVI2_EVENT_TOKEN");
		evi3 = new com.adjust.sdk.AdjustEvent ("EVI3_EVENT_TOKEN");
		evi4 = new com.adjust.sdk.AdjustEvent ("EVI4_EVENT_TOKEN");
		evi5 = new com.adjust.sdk.AdjustEvent ("EVI5_EVENT_TOKEN");
		evi6 = new com.adjust.sdk.AdjustEvent ("EVI6_EVENT_TOKEN");
		evi7 = new com.adjust.sdk.AdjustEvent ("EVI7_EVENT_TOKEN");
		evi8 = new com.adjust.sdk.AdjustEvent ("EVI8_EVENT_TOKEN");
		crystal1 = new com.adjust.sdk.AdjustEvent ("CRYSTAL1_EVENT_TOKEN");
		crystal2 = new com.adjust.sdk.AdjustEvent ("CRYSTAL2_EVENT_TOKEN");
		crystal3 = new com.adjust.sdk.AdjustEvent ("CRYSTAL3_EVENT_TOKEN");
		crystal4 = new com.adjust.sdk.AdjustEvent ("CRYSTAL4_EVENT_TOKEN");
		crystal5 = new com.adjust.sdk.AdjustEvent ("CRYSTAL5_EVENT_TOKEN");
		crystal6 = new com.adjust.sdk.AdjustEvent ("CRYSTAL6_EVENT_TOKEN");
		crystal7 = new com.adjust.sdk.AdjustEvent ("CRYSTAL7_EVENT_TOKEN");
		crystal8 = new com.adjust.sdk.AdjustEvent ("CRYSTAL8_EVENT_TOKEN");
		crystal9 = new com.adjust.sdk.AdjustEvent ("CRYSTAL9_EVENT_TOKEN");
		tutorial = new com.adjust.sdk.AdjustEvent ("TUTORIAL_EVENT_TOKEN");
		stage50 = new com.adjust.sdk.AdjustEvent ("STAGE50_EVENT_TOKEN");
		stage100 = new com.adjust.sdk.AdjustEvent ("STAGE100_EVENT_TOKEN");
		stage150 = new com.adjust.sdk.AdjustEvent ("STAGE150_EVENT_TOKEN");
	}
	
	/// <summary>
	/// The events are shared statics, so setRevenue changes the very instance that every later
	/// caller passes.
	/// </summary>
	public static void trackAdjustEvent(com.adjust.sdk.AdjustEvent name, bool revenue = false, int price = 0) {
		if (revenue) {
			// price becomes the revenue amount with currency code "JPY"; for example, price 480
			// with revenue true records 480 yen.
			name.setRevenue (price, "JPY");
		}

		// The event is sent whether or not revenue was attached, and name is passed on without a
		// null check.
		com.adjust.sdk.Adjust.trackEvent (name);
	}
}
