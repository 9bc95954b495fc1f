using Epic.OnlineServices;
using Epic.OnlineServices.Platform;
using Epic.OnlineServices.Logging;
using Epic.OnlineServices.Auth;
using Epic.OnlineServices.Connect;
using Epic.OnlineServices.Stats;
using ValroNex;
using System.Collections;
using Epic.OnlineServices.Achievements;
using UnityEngine;

public class ValroNexEpicManager : MonoBehaviour {

    PlatformInterface m_Platform;
    ProductUserId userId;

    void Start()
    {
        Result initResult = PlatformInterface.Initialize(new InitializeOptions() { ProductName = "Escolar", ProductVersion = "1.0" });
        if (initResult != Result.Success)
        {
            Debug.LogError("Failed to initialize platform: " + initResult);
        }
        else
            Debug.Log("EOS Initialize success");

        LoggingInterface.SetLogLevel(LogCategory.AllCategories, LogLevel.Verbose);
        LoggingInterface.SetCallback((LogMessage message) =>
        {
            if (message.Level == LogLevel.Error || message.Level == LogLevel.Fatal)
                Debug.LogError(message.Message);
            else if (message.Level == LogLevel.Warning)
                Debug.LogWarning(message.Message);
            else
                Debug.Log(message.Message);
        });

        ClientCredentials credentials = new ClientCredentials()
        {
            ClientId = "YOUR_CLIENT_ID",
            ClientSecret = "YOUR_CLIENT_SECRET"
        };

        Options options = new Options()
        {
            ProductId = "YOUR_PRODUCT_ID",
            SandboxId = "YOUR_SANDBOX_ID",
            ClientCredentials = credentials,
            IsServer = false,
            DeploymentId = "YOUR_DEPLOYMENT_ID"

#if UNITY_EDITOR
            , Flags = PlatformFlags.LoadingInEditor
#else
            , Flags = PlatformFlags.None
#endif
        };


        m_Platform = PlatformInterface.Create(options);
        if (m_Platform == null)
        {
            Debug.LogError("Failed to create platform.");
            return;
        }

        Debug.Log("Platform created correctly.");

        AuthInterface auth = m_Platform.GetAuthInterface();

        if (auth == null)
        {
            Debug.LogError("Failed to get auth interface");
        }

        Epic.OnlineServices.Auth.Credentials credentials_auth = new Epic.OnlineServices.Auth.Credentials();
        if (Application.isEditor)
        {
            credentials_auth.Type = LoginCredentialType.Developer;
            credentials_auth.Id = "localhost:4567";
            credentials_auth.Token = "eosTest";
        }
        else
        {
            credentials_auth.Type = LoginCredentialType.ExchangeCode;
            credentials_auth.Id = null;
            credentials_auth.Token = GetParamString("-AUTH_PASSWORD");
        }

        Epic.OnlineServices.Auth.LoginOptions loginOptions = new Epic.OnlineServices.Auth.LoginOptions() { Credentials = credentials_auth };
        auth.Login(loginOptions, null,
            (Epic.OnlineServices.Auth.LoginCallbackInfo callbackInfo) =>
            {
                if (callbackInfo.ResultCode == Result.Success)
                {
                    Debug.Log("We logged in!");

                    CopyUserAuthTokenOptions copyOptions = new CopyUserAuthTokenOptions();
                    Token token;
                    Result result = auth.CopyUserAuthToken(copyOptions, callbackInfo.LocalUserId, out token);
                    if (result != Result.Success)
                    {
                        Debug.LogError("error in CopyUserAuthToken: " + result.ToString());
                        return;
                    }

                    Epic.OnlineServices.Connect.Credentials credentials_connect = new Epic.OnlineServices.Connect.Credentials();
                    credentials_connect.Type = ExternalCredentialType.Epic;
                    credentials_connect.Token = token.AccessToken;

                    Epic.OnlineServices.Connect.LoginOptions connectLoginOptions = new Epic.OnlineServices.Connect.LoginOptions();
                    connectLoginOptions.Credentials = credentials_connect;

                    m_Platform.GetConnectInterface().Login(connectLoginOptions, null,
                        (Epic.OnlineServices.Connect.LoginCallbackInfo data) =>
                        {
                            if (data.ResultCode == Result.Success)
                            {
                                userId = data.LocalUserId;
                                System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(128);
                                int length = 128;
                                userId.ToString(stringBuilder, ref length);
                                string ret = stringBuilder.ToString();
                                Debug.Log("ProductUserId retrieved: "+ret);
                            }
                            else if (data.ResultCode == Result.InvalidUser)
                            {
                                CreateUserOptions createOptions = new CreateUserOptions();
                                createOptions.ContinuanceToken = data.ContinuanceToken;

                                m_Platform.GetConnectInterface().CreateUser(createOptions, null,
                                    (CreateUserCallbackInfo createuserData) =>
                                    {
                                        if (createuserData.ResultCode != Result.Success)
                                        {
                                            Debug.LogError("error in Connect CreateUser: " + createuserData.ResultCode);

                                            return;
                                        }

                                        userId = createuserData.LocalUserId;
                                        Debug.Log("ProductUserId retrieved!");
                                        System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(128);
                                        int length = 128;
                                        userId.ToString(stringBuilder, ref length);
                                        string ret = stringBuilder.ToString();
                                        Debug.Log("ProductUserId retrieved: " + ret);
                                    });
                            }
                            else
                            {
                                Debug.LogError("error in Connect Login: " + data.ResultCode);
                            }
                        });
                }
                else {
                    Debug.LogError("Login error: " + callbackInfo.ResultCode);
                }
            });
        StartCoroutine(PlatformTick());
    }
    public void SetStat(string statName, int value)
    {
        if (userId == null)
        {
            Debug.LogError("ProductUserId is null. SetStat: "+statName+" "+value);
            return;
        }
        IngestStatOptions options = new IngestStatOptions();
        options.UserId = userId;
        options.Stats = new IngestData[1];
        IngestData sData = new IngestData();
        sData.StatName = statName;
        sData.IngestAmount = value;
        options.Stats[0] = sData;

        m_Platform.GetStatsInterface().IngestStat(options, null, (callbackInfo) =>
        {
            Debug.Log("SetStat result: " + callbackInfo.ResultCode);
        });
    }

    public void QueryStats()
    {
        if (userId == null)
        {
            Debug.LogError("ProductUserId is null. QueryStats");
            return;
        }
        QueryStatsOptions options = new QueryStatsOptions();
        options.StartTime = -1;
        options.EndTime = -1;
        options.UserId = userId;
        options.StatNames = new string[] { "CARS","HITCHHIKERS","ENDINGS" };

        m_Platform.GetStatsInterface().QueryStats(options, null, (callbackInfo) =>
        {
            Debug.Log("QueryStats result: " + callbackInfo.ResultCode);
        });



    }

    public void UnlockAchievement(string achievement)
    {
        if (userId == null)
        {
            Debug.LogError("ProductUserId is null. UnlockAchievement: "+achievement);
            return;
        }
        UnlockAchievementsOptions options = new UnlockAchievementsOptions();
        options.UserId = userId;
        options.AchievementIds = new string[] { achievement };

        m_Platform.GetAchievementsInterface().UnlockAchievements(options, null, (callbackInfo) =>
        {
            Debug.Log("UnlockAchievement result: " + callbackInfo.ResultCode+ " UserId "+ callbackInfo.UserId);
            if (callbackInfo.ResultCode == Result.Success)
            {
                Debug.Log("Achievement to unlock yet: "+ callbackInfo.AchievementsCount);
            }
        });
    }

    public int GetUnlockedAchievementCount()
    {
        if (userId == null)
        {
            Debug.LogError("ProductUserId is null. GetUnlockedAchievementCount");
            return -1;
        }
        GetUnlockedAchievementCountOptions options = new GetUnlockedAchievementCountOptions();
        options.UserId = userId; // as OnlineServices.Connect.ProductUserId
        return (int)m_Platform.GetAchievementsInterface().GetUnlockedAchievementCount(options);
    }

    IEnumerator PlatformTick()
	{
		while (true)
		{
			if (m_Platform == null)
			{
				break;
			}
			m_Platform.Tick();

			// Time delta in seconds since the last PlatformInterface.Tick() call
			for (float timer = 0.0f; timer < 0.1f; timer += UnityEngine.Time.deltaTime)
			{
				yield return null;
			}
		}
	}

    void OnApplicationQuit()
    {


        if (m_Platform != null)
        {
            // Release platform interface
            m_Platform.Release();
            m_Platform = null;
            }

            // Shutdown platform system
            PlatformInterface.Shutdown();
    }

    string GetParamString(string paramName)
    {
        string[] args = System.Environment.GetCommandLineArgs();
        for (int i = 0; i < args.Length; i++)
        {
            var arg = args[i];
            if (arg.Contains(paramName))
            {
                return arg.Substring(arg.IndexOf('=') + 1);
            }
        }
        Debug.LogError("Param not found: " + paramName);
        return "";
    }    

}
