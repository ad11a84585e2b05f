/*
 * Stand-in for BepInEx.Configuration: a plugin's .cfg file. Bind reads an entry's value from the
 * file and writes the default there when the entry is missing; setting Value raises SettingChanged.
 */
using System.Globalization;

namespace BepInEx.Configuration;

public sealed class ConfigFile(string path)
{
    private readonly List<ConfigEntryBase> _entries = [];

    public IReadOnlyList<ConfigEntryBase> Entries => _entries;

    /// <summary>
    /// Binding the same section and key a second time adds a second entry here, unlike BepInEx,
    /// which returns the entry that is already bound.
    /// </summary>
    public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
    {
        var entry = new ConfigEntry<T>(key, defaultValue);
        var saved = Read(section, key);
        if (saved is null)
        {
            var comments = string.Concat(description.Split('\n').Select(line => $"## {line.Trim()}\n"));
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path))!);
            File.AppendAllText(path, $"[{section}]\n\n{comments}# Setting type: {typeof(T).Name}\n# Default value: {defaultValue}\n{key} = {defaultValue}\n\n");
        }
        else
        {
            entry.SetSerializedValue(saved);
        }
        _entries.Add(entry);
        return entry;
    }

    private string? Read(string section, string key)
    {
        if (!File.Exists(path))
            return null;
        var current = "";
        foreach (var line in File.ReadLines(path).Select(l => l.Trim()))
        {
            if (line.StartsWith('[') && line.EndsWith(']'))
                current = line[1..^1];
            else if (current == section && !line.StartsWith('#') && line.Split('=', 2) is [var name, var value] && name.Trim() == key)
                return value.Trim();
        }
        return null;
    }
}

public abstract class ConfigEntryBase(string key)
{
    public string Key { get; } = key;

    public event EventHandler? SettingChanged;

    // A value that does not parse is reported and ignored, as BepInEx does.
    public abstract void SetSerializedValue(string value);

    protected void OnSettingChanged() => SettingChanged?.Invoke(this, EventArgs.Empty);
}

public sealed class ConfigEntry<T>(string key, T defaultValue) : ConfigEntryBase(key)
{
    private T _value = defaultValue;

    public T Value
    {
        get => _value;
        set
        {
            if (EqualityComparer<T>.Default.Equals(_value, value))
                return;
            // A changed Value only raises SettingChanged in this stub and never writes the file,
            // while BepInEx by default saves the config file on each change.
            _value = value;
            OnSettingChanged();
        }
    }

    public override void SetSerializedValue(string value)
    {
        try
        {
            Value = typeof(T).IsEnum
                ? (T)Enum.Parse(typeof(T), value, ignoreCase: true)
                : (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }
        catch (Exception ex) when (ex is ArgumentException or FormatException or InvalidCastException or OverflowException)
        {
            Console.WriteLine($"[Warning:BepInEx] Config value of setting \"{Key}\" could not be parsed and will be ignored: {value}");
        }
    }
}
