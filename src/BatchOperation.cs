/*
 * A composite Operation holds child operations and deep-copies them on Clone. Merging flattens a
 * batch into its children, and applying one applies the children from last to first while
 * collecting their reverses. Example: children [A, B] apply as B then A and yield [rB, rA], which,
 * applied in turn, runs rA then rB.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class BatchOperation : Operation {
    public List<Operation> operations = new List<Operation>();

    public static BatchOperation CreateBatchOperation() {
        return CreateInstance<BatchOperation>();
    }

    public override Operation Clone() {
        BatchOperation op = CreateBatchOperation();
        foreach( Operation _ in this.operations ) {
            op.Add( _.Clone() );
        }
        return op;
    }

    public void Add( Operation op ) {
        this.operations.Add( op );
    }

    public override BatchOperation Merge( Operation op ) {
        BatchOperation batchOp = (BatchOperation)this.Clone();
        op.AppendTo( batchOp );
        return batchOp;
    }

    /// <summary>
    /// Adds the children themselves, not clones, so the merged batch shares them with this one.
    /// </summary>
    public override void AppendTo( BatchOperation batchOp ) {
        foreach( Operation op in this.operations ) {
            batchOp.Add( op );
        }
    }

    public override Operation ApplyToMap( Map map ) {
        BatchOperation op = CreateBatchOperation();
        for (int i = operations.Count - 1; i >= 0; i--) {
            // Each child's reverse is kept, so applying the returned batch redoes what this undid.
            op.Add( operations[i].ApplyToMap( map ) );
        }
        return op;
    }
}
