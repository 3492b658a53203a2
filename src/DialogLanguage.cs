/*
 * Holds one language's dialog sequences by key and mirrors them into two index-aligned lists, a
 * form Unity can serialize. JSON sees only the dictionary entries. ToUnityData fills the lists
 * from the dictionary, and ToCSharpData rebuilds the dictionary from them.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using LitJson;

[Serializable]
public sealed class DialogLanguage : Dictionary<String, DialogSequence>
{
    [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
    public List<String> sequenceKeys;
    
    [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
    public List<DialogSequenceWrapper> sequenceValues;

    public DialogLanguage() : base()
    {
        sequenceKeys = new List<String>();
        sequenceValues = new List<DialogSequenceWrapper>();
    }
    
    /// <summary>
    /// Used when the dictionary is deserialized through ISerializable. This path skips the default
    /// constructor, so the lists are created here too.
    /// </summary>
    public DialogLanguage(SerializationInfo info, StreamingContext context) : base(info, context)
    {
        sequenceKeys = new List<String>();
        sequenceValues = new List<DialogSequenceWrapper>();
    }
    
    #region Conversions
    
    /// <summary>
    /// sequenceKeys[i] pairs with sequenceValues[i]. Each sequence is copied into a new
    /// DialogSequence, and a repeated key makes Add throw.
    /// </summary>
    public void ToCSharpData()
    {
        Clear();
        
        for (Int32 i = 0; i < sequenceKeys.Count; ++i)
        {
            Add(sequenceKeys[i], new DialogSequence(sequenceValues[i].sequence));
        }
    }
    
    public void ToUnityData()
    {
        sequenceKeys.Clear();
        sequenceValues.Clear();
        
        foreach (var sequenceKey in Keys)
        {
            sequenceKeys.Add(sequenceKey);
            // The wrapper refers to the dictionary's own sequence, not a copy.
            sequenceValues.Add(new DialogSequenceWrapper(this[sequenceKey]));
        }
    }
    
    #endregion
}
