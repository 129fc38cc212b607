using UnityEngine;
using System;
using System.IO;
/**
 * A utility class that can drop log messages in a file as well as the console.
 */
public class SuperLogger
{
    /// <summary>
    /// Flag values are combined with bitwise OR, so File | Console (2 | 4 = 6) logs to both and
    /// None (0) logs nowhere.
    /// </summary>
    public enum LogType
    {
		None = 0,
		File = 1 << 1,
		Console = 1 << 2
	}

    private readonly LogType logType;
	private string logPath;
    
    public SuperLogger(LogType logType, string logPath = null)
    {
		this.logType = logType;
		this.SetFilePath(logPath);
	}
        
    /// <summary>
    /// A non-null path truncates any existing file, so each call starts the log empty. Passing null
    /// only clears the stored path.
    /// </summary>
    public void SetFilePath(string path)
    {
		this.logPath = path;
		
        if (path != null)
        {
            var fileInfo = new FileInfo(path);
            if (!fileInfo.Exists)
            {
                // This creates any missing parent folders so the first write does not fail.
                Directory.CreateDirectory(fileInfo.Directory.FullName);
            }
            this.Clear();
        }
    }
    	
	/**
	 * Clear the log file.
	 */
    public void Clear()
    {
		File.WriteAllText(this.logPath, string.Empty);
	}
        
	/**
	 * Write a debug message to the console and/or file if log type permits.
	 */
    public void Debug(string message)
    {
        // This checks each flag separately, so one message can go to the console, the file, both
        // or neither.
        if (((int)this.logType & (int)LogType.Console) != 0) {
            UnityEngine.Debug.Log(message);
        }

        if (((int)this.logType & (int)LogType.File) != 0) {
            this.AppendToFile(string.Format("[DEBUG]: {0}", message));
        }
    }
    
	/**
	 * Write a warning message to the console and/or file if log type permits.
	 */
    public void Warn(string message)
    {
        if (((int)this.logType & (int)LogType.Console) != 0) {
            UnityEngine.Debug.LogWarning(message);
        }

        if (((int)this.logType & (int)LogType.File) != 0) {
			this.AppendToFile(string.Format("[WARN]: {0}", message));
        }
	}
    
	/**
	 * Write an error message to the console and/or file if log type permits.
	 */
    public void Error(string message)
    {
        if (((int)this.logType & (int)LogType.Console) != 0) {
            UnityEngine.Debug.LogError(message);
        }

        if (((int)this.logType & (int)LogType.File) != 0) {
            this.AppendToFile(string.Format("[ERROR]: {0}", message));
        }
    }
    
	/**
	 * Append given message to the file.
	 */
    private void AppendToFile(string message)
    {
        using(StreamWriter stream = File.AppendText(this.logPath))
        {
            stream.WriteLine(message);
        }
    }
}
