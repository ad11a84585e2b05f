using System;
using System.IO;
using BepInEx.Logging;
using TrunkAnywhere.Core;

namespace TrunkAnywhere.Adapters;

// Writes each line to the BepInEx log and, with a timestamp, to the mod's own log file.
internal sealed class TrunkLog
{
    private readonly ManualLogSource _bepinex;
    private readonly string _path;
    private readonly object _gate = new();
    private StreamWriter? _file;

    public TrunkLog(ManualLogSource bepinex, string path)
    {
        _bepinex = bepinex;
        _path = path;
    }

    public void Write(string message)
    {
        try
        {
            if (HookFailure.Is(message))
            {
                _bepinex.LogError(message);
            }
            else
            {
                _bepinex.LogInfo(message);
            }
        }
        catch (Exception)
        {
            // A failing BepInEx log must not stop the file log.
        }
        lock (_gate)
        {
            AppendToFile($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {message}");
        }
    }

    // A file that cannot be written is closed and opened again on the next line.
    private void AppendToFile(string line)
    {
        try
        {
            _file ??= OpenFile();
            _file.WriteLine(line);
        }
        catch (Exception)
        {
            CloseFile();
        }
    }

    private StreamWriter OpenFile()
    {
        return new StreamWriter(new FileStream(_path, FileMode.Append, FileAccess.Write, FileShare.ReadWrite)) { AutoFlush = true };
    }

    private void CloseFile()
    {
        try
        {
            _file?.Dispose();
        }
        catch (Exception)
        {
            // Nothing more can be done for a file that fails to close.
        }
        _file = null;
    }
}
