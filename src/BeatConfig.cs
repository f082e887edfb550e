/*
 * Holds fixed settings as static readonly values, with ApiServer choosing the server base for
 * ExecEnvironment.
 */
using UnityEngine;

public static class BeatConfig {
  public enum Environment {
    Development,
    Test,
    Staging,
    Production
  };

  public static readonly int Version = 1;

  private static readonly string ApiServerDevelopment = "http://dev-api.example/api/v1/";
  private static readonly string ApiServerStaging = ""; // ステージングサーバは用意していない
  private static readonly string ApiServerTest = "";
  private static readonly string ApiServerProduction = "https://api.example/api/v1/";

  /// <summary>
  /// Maps each Environment value to its server string. Any value outside the enum yields an empty
  /// string.
  /// </summary>
  public static string ApiServer {
    get {
      if (ExecEnvironment == Environment.Production) {
        return ApiServerProduction;
      } else if (ExecEnvironment == Environment.Development) {
        return ApiServerDevelopment;
      } else if (ExecEnvironment == Environment.Test) {
        return ApiServerTest;
      } else if (ExecEnvironment == Environment.Staging) {
        return ApiServerStaging;
      } else {
        return string.Empty;
      }
    }
  }

  public static readonly Environment ExecEnvironment = Environment.Development;
  /// <summary>
  /// Static fields initialize in declaration order, so ExecEnvironment and the server strings are
  /// set before this line. AssetServer copies ApiServer once, and with Development selected it
  /// equals ApiServerDevelopment.
  /// </summary>
  public static readonly string AssetServer = ApiServer;
  public static readonly bool NoCache = false;
  public static readonly bool ForceLongLayout = false;

  public static readonly string SupportMailAddress = "support@mail.example";
  public static readonly int PlaySpeedDefault = 5;
  public static readonly int ApiDebugWait = 0;
  public static readonly string RootSceneName = "Mypage";
  public static readonly string StartSceneName = "Title";
  public static readonly float ApiTimeout = 10;
  public static readonly float TipsMinimumDuration = 5f;
}
