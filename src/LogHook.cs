/*
 * Captures Unity log messages outside the editor, buffers them, and sends batches through
 * AccountAPI. StartHooking registers the callback. Errors and exceptions are always buffered and
 * trigger a flush for the first few of them. Other messages are buffered only when the current
 * user has SaveDebugLog set, and they are flushed once 500 have gathered. The flushing flag is
 * cleared by the SendLogs callback, so only one batch is in flight at a time, and Flush calls made
 * meanwhile leave the buffer for later.
 */
using System.Collections.Generic;
using UnityEngine;
using Net;
using Bean;
using System;

public class LogHook
{
    private const int BUFFER_SIZE = 500;
    private const int MAX_ERRORS_TO_LOG = 5;
    public static void StartHooking()
    {
        Application.RegisterLogCallback(LogCallback);
    }

    private static readonly List<ClientLogEntry> buffer = new List<ClientLogEntry>(BUFFER_SIZE);

    public sealed class ClientLogEntry
    {
        public readonly string Type;
        public readonly string Log;
        public readonly string Stack;

        public ClientLogEntry(string _type, string _log, string _stack)
        {
            this.Type = _type;
            this.Log = _log;
            this.Stack = _stack;
        }
    }

    private static AccountAPI _accountAPI;

    private static int errorsLogsSent = 0;
    private static Action callBack;

    private static AccountAPI getAccountAPI()
    {
        if (_accountAPI == null)
        {
            _accountAPI = new AccountAPI();
        }
        return _accountAPI;
    }

    private static bool flushing = false;

    public static void Flush()
    {
		if (flushing || buffer.Count == 0)
        {
            // Outside the editor, this message comes back through LogCallback like any other log.
            Debug.Log("Flush was skipped");
            return;
        }

        flushing = true;
        // The buffer is copied before it is cleared, so messages logged while the batch is being
        // sent collect in the emptied buffer.
        List<ClientLogEntry> aux = new List<ClientLogEntry>(buffer);
        buffer.Clear();


        Action callback = () =>
        {
            flushing = false;
        };

        getAccountAPI().SendLogs(aux, callback);
    }

    private static void LogCallback(string condition, string stackTrace, LogType type)
    {

        RuntimePlatform platform = Application.platform;
        if (platform == RuntimePlatform.WindowsEditor || platform == RuntimePlatform.OSXEditor)
        {
            return;
        }
				
	    if (type == LogType.Error || type == LogType.Exception)
	    {
	        TryAddLogErrorToBuffer(condition, stackTrace);
	    }
	    else
	    {
	        TryAddLogToBuffer(condition, stackTrace);
	    }		
		
		// Exceptions are also reported to the game metrics, in addition to being buffered.
		if (type == LogType.Exception) {
			ModelService.getInstance().SpecificGameMetricsLogError(condition, stackTrace);
		}

		// Every message, buffered or not, is also passed to the native log.
		Native.NativeFactory.Instance.Commons.Log("Unity Log (" + type +"): ["+ condition + "] StackTrace: [" + stackTrace + "]");			
    }

    private static void TryAddLogToBuffer(string message, string stackTrace)
    {
        UserData user = ModelService.getInstance().GetCurrentUser();
        if (user == null || !user.SaveDebugLog)
        {
            return;
        }

        buffer.Add(new ClientLogEntry("d", message, stackTrace));

        if (buffer.Count >= BUFFER_SIZE && !flushing)
        {
            Flush();
        }
    }

    private static void TryAddLogErrorToBuffer(string message, string stackTrace)
    {
        buffer.Add(new ClientLogEntry("e", message, stackTrace));

        // The counter starts at 0 and the check is <=, so the first six errors each trigger a
        // flush. Later errors stay buffered until some other flush sends them.
        if (errorsLogsSent <= MAX_ERRORS_TO_LOG)
        {
            errorsLogsSent++;
            Flush();
        }
    }
}
