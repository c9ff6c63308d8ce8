/*
 * Reports the first error-level log of a run. Upload builds a labelled text report and sends it
 * over FTP; if that fails, it saves the report under the persistent data path. UploadSavedLogs
 * later tries to send the saved files, deletes each one that uploads, and removes the folder once
 * it is empty. Assert and AssertFail wrap a condition check around LogError.
 */
using UnityEngine;
using System.IO;
using System;
using System.Text;

public class ErrorLogUploader {
    /// <summary>
    /// Set after one report is sent or saved, so each run reports at most once.
    /// </summary>
    private static bool _uploaded = false;
    // The setting ERROR_LOG_FTP_HOST (e.g. ftp://127.0.0.1:2121, the stand-in stubs/FtpServer) replaces the fixed host.
    private static string _host => Environment.GetEnvironmentVariable("ERROR_LOG_FTP_HOST") ?? "ftp://ftp.errorlogs.example";
    private static string _userName = "loguploader";
    private static string _password = "<FTP_PASSWORD>";
    private static string _ftpLocation = "/web/HoF/errorLogs/";
    private static string _localLocation = Application.persistentDataPath + "/ErrorLogs/";

    public static void Upload(string errorLog, string stackTrace, LogType type) {
        // Plain logs and warnings are ignored, so only error, assert and exception types get
        // through.
        if (_uploaded || type == LogType.Log || type == LogType.Warning) {
            return;
        }

        // The timestamp has second precision, for example errorLog_2000-01-31_13-05-09.
        string fileName = "errorLog_" + System.DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss");
        // The report is a series of label line, value line and blank line.
        string value = "platform\n" + Application.platform.ToString() + "\n\ngameVersion\n" + BuildConfiguration._gameVersion
                                    + "\n\ngameType\n" + GameConfiguration._gameType + "\n\ntype\n" + type.ToString()
                                    + "\n\nbundleVersion\n" + BuildConfiguration.GetBundleVersion() + "\n\nerrorLog\n" + errorLog
                                    + "\n\nstackTrace\n" + stackTrace + "\n\n";
        try {
            if (!UploadFtp(fileName, value)) {
                UnityHelper.PrepareFolder(_localLocation);
                System.IO.File.WriteAllText(_localLocation + fileName + ".txt", value, Encoding.UTF8);
            }
            // This line is reached only when no exception occurred. If sending or saving throws,
            // the flag stays false and a later error tries again.
            _uploaded = true;
        } catch(Exception e) {
        }
    }

    private static bool UploadFtp(string fileName, string errorText) {
        string location = _ftpLocation + fileName + ".txt";
        FtpClient ftpClient = new FtpClient(_host, _userName, _password);
        return ftpClient.UploadText(location, errorText);
    }

    public static void UploadSavedLogs() {
        if (Application.internetReachability == NetworkReachability.NotReachable || !Directory.Exists(_localLocation)) {
            return;
        }
        try {
            FtpClient ftpClient = new FtpClient(_host, _userName, _password);
            string[] files = Directory.GetFiles(_localLocation, "errorLog_*");
            foreach (string file in files) {
                string location = _ftpLocation + System.IO.Path.GetFileName(file);
                if (ftpClient.UploadFile(location, file)) {
                    System.IO.File.Delete(file);
                }
            }
            // The folder is listed again after uploading; Directory.Delete is non-recursive and
            // needs an empty folder.
            files = Directory.GetFiles(_localLocation, "errorLog_*");
            if (files.Length == 0) {
                Directory.Delete(_localLocation);
            }
        } catch (System.Exception e) {
        }
    }

    public static void LogError(string errorMessage) {
    }

    public static bool Assert(bool shouldBeTrue, string errorMessage) {
        if (!shouldBeTrue) {
            LogError(errorMessage);
        }
        return shouldBeTrue;
    }

    /// <summary>
    /// Returns true when the check failed, which is the inverse of Assert.
    /// </summary>
    public static bool AssertFail(bool shouldBeTrue, string errorMessage) {
        return !Assert(shouldBeTrue, errorMessage);
    }
}
