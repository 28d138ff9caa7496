/*
 * Language entry that equals another Lang or a plain string by Code alone, hashes by Code, and
 * shows its Name as text.
 */
namespace Core
{
  public class Lang
  {
    public string Code { set; get; }
    public string Name { set; get; }

    public override bool Equals(object obj)
    {
      Lang langObj = obj as Lang;
      if (langObj != null)
        return langObj.Code == Code;
      else {
        string str = obj as string;
        return (str != null) ? str == Code : false;
      }
    }

    public override int GetHashCode()
    {
      return Code.GetHashCode();
    }
    public override string ToString()
    {
      return Name;
    }
  }
}
