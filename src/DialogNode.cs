/*
 * One line of dialog: speaker name and unit, an emotion index and the text. New nodes start with
 * -1 for both indices and empty strings.
 */
using System;

using LitJson;

[Serializable]
public sealed class DialogNode
{
    public Int32 unitID;
    public Int32 emotionIndex;
    public String name;
    public String dialog;
    
    public DialogNode()
    {
        unitID = -1;
        emotionIndex = -1;
        name = String.Empty;
        dialog = String.Empty;
    }
    
    public override String ToString ()
    {
        return String.Format ("[DialogNode] name:{0}, unitID:{1}, emotionIndex:{2}, dialog:{3}", name, unitID, emotionIndex, dialog);
    }
}
