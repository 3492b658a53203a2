/*
 * Stores the version, author and creation and modification times of a dialog file. The dates are
 * also kept as round-trip ("o") strings, which JSON ignores.
 */
using System;

using LitJson;

[Serializable]
public sealed class DialogMetaInfo
{
    public Int32 version;
    public String author;
    public DateTime createdDate;
    public DateTime modifiedDate;
    
    [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
    public String createdDateString;
    
    [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
    public String modifiedDateString;
    
    public DialogMetaInfo()
    {
        author = "<No Author>";
        version = 1;
        createdDate = DateTime.UtcNow;
        modifiedDate = DateTime.UtcNow;
        createdDateString = createdDate.ToString("o");
        modifiedDateString = modifiedDate.ToString("o");
    }
    
    /// <summary>
    /// Rebuilds createdDate from its string, falling back to the current time when the string is
    /// null or empty. It always stamps modifiedDate with the current UTC time, so every call counts
    /// as a modification. Both strings are then refreshed from the dates.
    /// </summary>
    public void ToCSharpData()
    {
        if(String.IsNullOrEmpty(createdDateString))
        {
            createdDate = DateTime.UtcNow;
        }
        else
        {
            createdDate = DateTime.Parse(createdDateString);
        }
        
        modifiedDate = DateTime.UtcNow;
        
        createdDateString = createdDate.ToString("o");
        modifiedDateString = modifiedDate.ToString("o");
    }
    
    /// <summary>
    /// Only refreshes the strings from the dates; unlike ToCSharpData, it changes no timestamp.
    /// </summary>
    public void ToUnityData()
    {
        createdDateString = createdDate.ToString("o");
        modifiedDateString = modifiedDate.ToString("o");
    }
    
    public override String ToString()
    {
        return String.Format(
            "[DialogMetaInfo] version:{0}, author:{1}, createdDate:{2}, modifiedDate:{3}",
            version, author, createdDate, modifiedDate);
    }
}
