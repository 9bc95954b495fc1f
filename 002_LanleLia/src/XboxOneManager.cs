/*
 * Holds the Xbox account status values and the canvases and text fields assigned in the inspector
 * for the press-A engagement, no-user, progress-loss, logout-started and no-game-progress screens;
 * the class declares data only and has no methods.
 */
using TMPro;
using UnityEngine;
using LanleLia.Controller;
using LanleLia;

public class XboxOneManager : MonoBehaviour
{    
	#region enum
    /// <summary>
    /// Values are declared in this order, so their underlying integers run from 0 for FirstTime to
    /// 11 for NoGameProgress.
    /// </summary>
    public enum XboxStatus
    {
        FirstTime,
        InitStorage,
        InitLogin,
        Logined,
        NotLogined,
        LoggingOut,
        LoggedOut,
        LoggedOutConfirmed,
        EngageScreen,
        WarningLoseProgress,
        WarningNoUser,
        NoGameProgress
    };
    #endregion

    #region Public variables
    public XboxStatus status;
    public XboxStatus nextStatus;
    public TextAsset eventManifestText;

    /// <summary>
    /// Each Header groups the fields below it under a labelled section in the Unity inspector.
    /// </summary>
    [Header("Press A")]
    public Canvas canvasPressA;
    public TextMeshProUGUI explanationTextEngagement;
    public TextMeshProUGUI pressATextEngagement;

    [Header("No user")]
    public Canvas canvasNoUser;
    public TextMeshProUGUI explanationTextNoUser;
    public TextMeshProUGUI pressATextNoUser;
    public TextMeshProUGUI pressBTextNoUser;

    [Header("Lose of your game progress")]
    public Canvas canvasLoseProgress;
    public TextMeshProUGUI explanationTextLoseProgress;
    public TextMeshProUGUI pressATextLoseProgress;
    public TextMeshProUGUI pressBTextLoseProgress;

    [Header("Logged out started")]
    public Canvas canvasLoggedOutStarted;
    public TextMeshProUGUI explanationTextLoggedOutStarted;
    
    [Header("No game progress")]
    public Canvas canvasNoGameProgress;
    public TextMeshProUGUI explanationTextNoGameProgress;
    public TextMeshProUGUI pressATextNoGameProgress;
    public TextMeshProUGUI pressBTextNoGameProgress;

    #endregion
}
