/*
 * Holds one dialog sequence as a field so that sequences can sit in a plain list. The second
 * constructor keeps the passed sequence, not a copy.
 */
using System;
using System.Collections.Generic;

[Serializable]
public sealed class DialogSequenceWrapper
{
    public List<DialogNode> sequence;
    
    public DialogSequenceWrapper()
    {
        sequence = new DialogSequence();
    }
    
    public DialogSequenceWrapper(DialogSequence sequence)
    {
        this.sequence = sequence;
    }
}
