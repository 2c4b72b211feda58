/*
 * Holds extra adventure settings in a singleton that the first enabled instance claims. SaveData
 * writes five float settings to PlayerPrefs, while LoadData reads nothing back and only resets
 * IsSmartControl to 0.
 */
using UnityEngine;

public class UtagePlusAdditionalConfig : MonoBehaviour {
    public static UtagePlusAdditionalConfig Instance;

    public int IsSmartControl = 1;
    public float MessageSpeed = 0.8f;
    public float AutoBrPageSpeed = 0.6f;
    public float MessageWindowTransparency = 0.5f;
    public float BgmVolume = 0.3f;
    public float SeVolume = 0.5f;

    void OnEnable()
    {
        // Any stored smart-control key is deleted, and SaveData never writes one, so that setting
        // is not kept between runs.
        if (PlayerPrefs.HasKey("UTAGEissmartcontrol"))
        {
            PlayerPrefs.DeleteKey("UTAGEissmartcontrol");
        }
        if (Instance == null) Instance = this;

        this.LoadData();
    }

    public void LoadData()
    {
        if (Instance == null) Instance = this;

        Instance.IsSmartControl = 0;
    }

    public void SaveData()
    {

        PlayerPrefs.SetFloat("UTAGEmessageSpeed", Instance.MessageSpeed);
        PlayerPrefs.SetFloat("UTAGEautobrpagespeed", Instance.AutoBrPageSpeed);
        PlayerPrefs.SetFloat("UTAGEtransparency", Instance.MessageWindowTransparency);
        PlayerPrefs.SetFloat("UTAGEbgmvolume", Instance.BgmVolume);
        PlayerPrefs.SetFloat("UTAGEsevolume", Instance.SeVolume);
        Debug.Log(Instance.MessageWindowTransparency);
        Debug.Log("Config Save");
    }
}
