/*
 * Base for undoable edits: ApplyToMap and ApplyToScenario change their target and return an
 * operation that reverses the change. The base versions change nothing and return a new empty
 * Operation. Merge gathers this and another operation into one batch.
 */
using System;
using UnityEngine;

[Serializable]
public class Operation : ScriptableObject {
    public static Operation CreateOperation() {
        return CreateInstance<Operation>();
    }

    public static void Destroy( Operation op ) {
        DestroyImmediate( op );
    }

    public virtual Operation Clone() {
        return CreateOperation();
    }

    public virtual BatchOperation Merge( Operation op ) {
        BatchOperation batchOp = BatchOperation.CreateBatchOperation();
        batchOp.Add( this );
        op.AppendTo( batchOp );
        return batchOp;
    }

    public virtual void AppendTo( BatchOperation batchOp ) {
        batchOp.Add( this );
    }

    public virtual Operation ApplyToMap( Map map ) {
        return CreateOperation();
    }

    public virtual Operation ApplyToScenario( Scenario scenario ) {
        return CreateOperation();
    }
}
