// Error-log upload: ErrorLogUploader against the FTP stand-in stubs/FtpServer, started in-process.
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class ErrorLogTests
{
    const string Down = "ftp://127.0.0.1:1";

    // No test reaches the fixed host: errors logged anywhere in the tests go to a closed loopback port.
    [ModuleInitializer]
    internal static void NoFixedHost() { Environment.SetEnvironmentVariable("ERROR_LOG_FTP_HOST", Down); }

    // A new session: the uploader's state is static, and its folder was fixed by the first session.
    static string Session(string host)
    {
        Environment.SetEnvironmentVariable("ERROR_LOG_FTP_HOST", host);
        Scene.Boot();
        BindingFlags f = BindingFlags.NonPublic | BindingFlags.Static;
        // Private static fields are reset by reflection. If a field name does not match, GetField
        // returns null and SetValue throws.
        typeof(ErrorLogUploader).GetField("_uploaded", f).SetValue(null, false);
        // The folder the test expects locally kept reports to be in. It is returned to the caller.
        string logs = Application.persistentDataPath + "/ErrorLogs/";
        typeof(ErrorLogUploader).GetField("_localLocation", f).SetValue(null, logs);
        return logs;
    }

    static void Menu() { SceneManager.LoadScene("mainMenu"); Engine.Step(1); }

    static FtpServerStandIn Server(out string received)
    {
        // A unique folder per test, so parallel or repeated runs never see each other's uploads.
        // The upload folder is created before the server starts.
        string root = System.IO.Path.GetTempPath() + "game-tests/" + Guid.NewGuid().ToString("N");
        received = root + "/web/HoF/errorLogs/";
        Directory.CreateDirectory(received);
        // Listens on port 0. The tests read the real port from server.Port.
        return FtpServerStandIn.Start(0, root);
    }

    [Fact]
    public void FirstErrorOfASessionReachesTheServer()
    {
        using (FtpServerStandIn server = Server(out string received))
        {
            string logs = Session("ftp://127.0.0.1:" + server.Port);
            Menu();
            Debug.Log("a note");
            Debug.LogWarning("a warning");
            Debug.LogError("boom");
            Debug.LogError("later");
            // Exactly one report arrives although two errors were logged, so only the session's
            // first error is uploaded. The note and the warning are not errors.
            string report = File.ReadAllText(Assert.Single(Directory.GetFiles(received, "errorLog_*.txt")));
            // The report is made of key and value lines, with a blank line around each pair.
            Assert.Contains("\n\ntype\nError\n\n", report);
            Assert.Contains("\n\nerrorLog\nboom\n\n", report);
            // After a successful upload there is no local report folder.
            Assert.False(Directory.Exists(logs));
        }
    }

    [Fact]
    public void MenuStartUploadsKeptReportsAndRemovesTheFolder()
    {
        using (FtpServerStandIn server = Server(out string received))
        {
            string logs = Session("ftp://127.0.0.1:" + server.Port);
            Directory.CreateDirectory(logs);
            // Reports left in the folder from an earlier session are uploaded when the menu
            // starts.
            File.WriteAllText(logs + "errorLog_1.txt", "one");
            File.WriteAllText(logs + "errorLog_2.txt", "two");
            Menu();
            Assert.Equal("one", File.ReadAllText(received + "errorLog_1.txt"));
            Assert.Equal("two", File.ReadAllText(received + "errorLog_2.txt"));
            Assert.False(Directory.Exists(logs));
        }
    }

    [Fact]
    public void AFailingClickReportsTheHandlersOwnException()
    {
        // The host is the closed port, so the report is expected to stay in the local folder.
        string logs = Session(Down);
        Directory.CreateDirectory(Application.persistentDataPath + "/Singleplayer");
        // A truncated autosave that cannot be parsed as XML.
        File.WriteAllText(Application.persistentDataPath + "/Singleplayer/autosave.dat", "<game");
        Menu();
        foreach (string button in new[] { "pages/mainPage/buttons/singlePage", "pages/singlePage/buttons/loadSingle" })
            MenuTests.Click(button);
        Menu();
        // The kept report names the XmlException thrown in the load handler itself.
        Assert.Contains("\n\nerrorLog\nXmlException: ", File.ReadAllText(Assert.Single(Directory.GetFiles(logs, "errorLog_*.txt"))));
    }
}
