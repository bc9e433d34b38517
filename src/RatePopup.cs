/*
 * Shows a rate-this-app prompt and removes itself when it should not appear: after the user
 * answered, while a play counter read from PlayerPrefs is 8 or less, or until a postponed day has
 * passed. Its three buttons record the answer in PlayerPrefs and destroy the popup.
 */
using System;
using UnityEngine;

public class RatePopup : MonoBehaviour {
  void Awake() {
    if (PlayerPrefs.HasKey("RateApp") || PlayerPrefs.GetInt("RateAppPlayed", 0) <= 8) {
      Destroy(gameObject);
    } else if (PlayerPrefs.HasKey("RateAppAskAgain")) {
      int day = PlayerPrefs.GetInt("RateAppAskAgain");
      // Day numbers are whole days counted from DateTime's tick origin: Later pressed on day N
      // stores N+5, and day >= today keeps the popup hidden through N+5, so it returns on N+6,
      // when the key is deleted.
      int today = (int)(DateTime.Now.Ticks / TimeSpan.TicksPerDay);
      if (day >= today) {
        Destroy(gameObject);
      } else {
        PlayerPrefs.DeleteKey("RateAppAskAgain");
      }
    }
  }

  void Start() {
    UIEventListener.Get(transform.Find("RateNow").gameObject).onClick += RateButtonClick;
    UIEventListener.Get(transform.Find("RateLater").gameObject).onClick += LaterButtonClick;
    UIEventListener.Get(transform.Find("NoThanks").gameObject).onClick += NoButtonClick;

    if (PlayerPrefs.HasKey("RateApp") || PlayerPrefs.GetInt("RateAppPlayed", 0) <= 8) {
      Destroy(gameObject);
    } else if (PlayerPrefs.HasKey("RateAppAskAgain")) {
      int day = PlayerPrefs.GetInt("RateAppAskAgain");
      int today = (int)(DateTime.Now.Ticks / TimeSpan.TicksPerDay);
      if (day >= today) {
        Destroy(gameObject);
      } else {
        PlayerPrefs.DeleteKey("RateAppAskAgain");
      }
    }
  }

  void RateButtonClick(GameObject go) {
    // Both rate and no-thanks set RateApp, and only its presence is checked, so either answer
    // hides the popup for good.
    PlayerPrefs.SetInt("RateApp", 1);

    Application.OpenURL("market://details?id=com.evtabex.assaultwave");

    Destroy(gameObject);
  }

  void LaterButtonClick(GameObject go) {
    DateTime date = DateTime.Now;
    date = date.AddDays(5);
    int day = (int)(date.Ticks / TimeSpan.TicksPerDay);

    PlayerPrefs.SetInt("RateAppAskAgain", day);
    Destroy(gameObject);
  }

  void NoButtonClick(GameObject go) {
    PlayerPrefs.SetInt("RateApp", 0);
    Destroy(gameObject);
  }

  public void setAlarmText(string textString) {
    UILabel notice = transform.Find("Alarm Text").GetComponent<UILabel>();
    notice.text = textString;
  }
}
