using System.Collections.Generic;
using System.Linq;
using Utilities.JSon;

namespace Core
{
  /// <summary>
  /// Тексты установщика на выбранном языке; все языки лежат в ресурсе Texts.json
  /// </summary>
  public static class AppText
  {
    const string DefaultLang = "en";

    static readonly Dictionary<string, Dictionary<string, string>> All = Load();

    /// <summary>
    /// Языки, для выбора в списке
    /// </summary>
    public static List<Lang> Langs { get; } =
      All.Select(kv => new Lang { Code = kv.Key, Name = kv.Value["lang"] }).ToList();

    public static string CurrentLang { get; private set; } = DefaultLang;

    public static Dictionary<string, string> Text { get; private set; } = All[DefaultLang];

    /// <summary>
    /// Выбрать язык; для неизвестного кода остаётся английский
    /// </summary>
    public static void SetLang(string code)
    {
      CurrentLang = code != null && All.ContainsKey(code) ? code : DefaultLang;
      Text = All[CurrentLang];
    }

    static Dictionary<string, Dictionary<string, string>> Load()
    {
      return Value.Parse(Utils.ReadResource("Texts.json")).Obj.ToDictionary(
        lang => lang.Key,
        lang => lang.Value.Obj.ToDictionary(kv => kv.Key, kv => kv.Value.ValueString));
    }
  }
}
