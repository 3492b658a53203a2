/*
 * Undoable change to a map's props, created as a ScriptableObject that holds the change kind and a
 * Clone of the prop. ApplyToMap changes propData, sends the matching prop event and returns the
 * operation that reverses what it just did.
 */
using System;
using UnityEngine;

[Serializable]
public class PropOperation : Operation {
    public enum OperationType {
        Add, Remove, Update
    }

    public OperationType type;
    public Prop prop;

    public static PropOperation AddProp(Prop prop) {
        return CreatePropOperation(OperationType.Add, prop);
    }

    public static PropOperation RemoveProp(Prop prop) {
        return CreatePropOperation(OperationType.Remove, prop);
    }

    public static PropOperation UpdateProp(Prop prop) {
        return CreatePropOperation(OperationType.Update, prop);
    }

    public static PropOperation CreatePropOperation(OperationType type, Prop prop) {
        PropOperation op = ScriptableObject.CreateInstance<PropOperation>();
        op.type = type;
        // The operation stores prop.Clone() rather than the passed reference, and Clone builds a
        // new operation the same way.
        op.prop = prop.Clone();
        return op;
    }

    public override Operation Clone() {
        return CreatePropOperation(type, prop);
    }

    public override Operation ApplyToMap(Map map) {
        PropOperation reverseOp;

        switch(type) {
            case OperationType.Add:
                // An Add operation, when applied, removes the prop by id; its reverse is a Remove
                // operation that adds the stored prop back.
                reverseOp = RemoveProp(prop);

                int propID = prop.id;
                map.propData.RemoveProp(propID);

                EventManager.Instance.SendEvent(new RemovePropEvent(propID));
                break;
            case OperationType.Remove:
                reverseOp = AddProp(prop);

                map.propData.AddProp(prop);

                EventManager.Instance.SendEvent(new AddPropEvent(prop));
                break;
            case OperationType.Update:
                // The reverse update is built from the prop as it stands before UpdateProp runs,
                // since CreatePropOperation clones it first.
                Prop oldProp = map.propData.GetPropByID(prop.id);
                reverseOp = UpdateProp(oldProp);

                map.propData.UpdateProp(prop);

                EventManager.Instance.SendEvent(new UpdatePropEvent(prop));
                break;
            default:
                reverseOp = null;
                break;
        }

        return reverseOp;
    }
}
