/*
 * Shows a countdown popup that offers one extra heart, paid for with gold or offered through an
 * ad, and hides itself when the countdown ends. ShowCoinToHeart or ShowAdToHeart picks the mode,
 * sets isProgress and starts CountDown. OnSkip, OnClickBuy and Close each hide the popup and stop
 * the coroutine early. In coin mode OnClickBuy spends gold for the heart; in ad mode it only sets
 * isFreeHeart for other code to read.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class BonusHeart : MonoBehaviour
{
  public GameObject root;
  public GameObject coin;
  public GameObject adview;
  public TextMeshProUGUI counter;
  public bool isProgress;
  public GameObject SkipPanel;

  private bool isCoinToHeart;
  public bool isFreeHeart;
  private float countRate = 1f;

  void Awake()
  {
    root.SetActive(false);
    SkipPanel.SetActive(false);
  }

  public bool ShowCoinToHeart()
  {
    if (PlayerData.instance.Gold >= GameManager.HEART_ADD_COST)
    {
      isProgress = true;
      isCoinToHeart = true;
      root.SetActive(true);
      coin.SetActive(true);
      adview.SetActive(false);
      countRate = 1f;
      SkipPanel.SetActive(false);
      StartCoroutine(CountDown());

      return true;
    }

    return false;
  }

  public void Close()
  {
    StopAllCoroutines();
    SkipPanel.SetActive(false);
    root.SetActive(false);
    coin.SetActive(false);
    adview.SetActive(false);
    isProgress = false;
  }

  public bool ShowAdToHeart()
  {
    if (AdManager.Instance.UVAIsReady("revive1Chance") != AdManager.UVAReadyCode.Fail)
    {
      isFreeHeart = false;
      isProgress = true;
      isCoinToHeart = false;
      root.SetActive(true);
      coin.SetActive(false);
      adview.SetActive(true);
      countRate = 1f;
      SkipPanel.SetActive(true);
      StartCoroutine(CountDown());

      return true;
    }

    return false;
  }
  /// <summary>
  /// Ticks 3, 2, 1, 0, waiting countRate after each, so four waits (about 4 seconds at the default
  /// rate of 1). countRate is read again on each pass, so a change from OnSkip shortens only the
  /// waits that come after it.
  /// </summary>
  IEnumerator CountDown()
  {
    for (int count = 3; count >= 0; count--)
    {
      SoundManager.Instance.PlaySFX("44", 1f);

      counter.text = count.ToString();

      yield return new WaitForSeconds(countRate);

      if (count == 0)
      {
        break;
      }
    }

    SkipPanel.SetActive(false);
    root.SetActive(false);
    coin.SetActive(false);
    adview.SetActive(false);
    isProgress = false;
  }

  public void OnSkip()
  {
    // A countRate below 1 means skip was already pressed once, so a second press closes the popup
    // at once.
    if (countRate < 1f)
    {
      SkipPanel.SetActive(false);
      root.SetActive(false);
      coin.SetActive(false);
      adview.SetActive(false);
      isProgress = false;
      StopAllCoroutines();
    }
    else
    {
      // The first press keeps the popup but speeds the remaining ticks to 0.2 seconds each.
      countRate = 0.2f;
    }
  }

  public void OnClickBuy()
  {
    SkipPanel.SetActive(false);
    root.SetActive(false);
    coin.SetActive(false);
    adview.SetActive(false);
    StopAllCoroutines();
    isProgress = false;

    if (isCoinToHeart)
    {
      // Gold is checked again here, so nothing is spent if the balance fell below the cost after
      // the popup opened.
      if (PlayerData.instance.Gold >= GameManager.HEART_ADD_COST)
      {
        PlayerData.instance.Gold -= GameManager.HEART_ADD_COST;
        GameManager.instance.ingameHeart++;
        GameManager.instance.UpdateHeart();
        GameManager.instance.UpdateGoldText();
      }
    }
    else
    {
      isFreeHeart = true;
    }
  }
}
