/*
 * An ordered list of dialog nodes. The collection constructor copies the given nodes into a new
 * list.
 */
using System;
using System.Collections.Generic;

using LitJson;

[Serializable]
public sealed class DialogSequence : List<DialogNode>
{
    public DialogSequence() : base()
    {
    }
    
    public DialogSequence(IEnumerable<DialogNode> collection) : base(collection)
    {
    }
}
