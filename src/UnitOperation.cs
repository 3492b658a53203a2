/*
 * Undoable change to a scenario's units, built like the prop operation as a ScriptableObject that
 * holds the change kind and unit.Clone(). ApplyToScenario edits unitData, sends an add, remove or
 * update unit event and returns the operation that reverses it.
 */
using System;
using UnityEngine;

[Serializable]
public class UnitOperation : Operation {
    public enum OperationType {
        Add, Remove, Update
    }

    public OperationType type;
    public Unit unit;

    public static UnitOperation AddUnit(Unit unit) {
        return CreateUnitOperation(OperationType.Add, unit);
    }

    public static UnitOperation RemoveUnit(Unit unit) {
        return CreateUnitOperation(OperationType.Remove, unit);
    }

    public static UnitOperation UpdateUnit(Unit unit) {
        return CreateUnitOperation(OperationType.Update, unit);
    }

    public static UnitOperation CreateUnitOperation(OperationType type, Unit unit) {
        UnitOperation op = ScriptableObject.CreateInstance<UnitOperation>();
        op.type = type;
        op.unit = unit.Clone();
        return op;
    }

    public override Operation Clone() {
        return CreateUnitOperation(type, unit);
    }

    public override Operation ApplyToScenario(Scenario scenario) {
        UnitOperation reverseOp;

        switch(type) {
            case OperationType.Add:
                // Applying Add removes the unit by id, and the returned Remove operation adds it
                // back.
                reverseOp = RemoveUnit(unit);

                int unitID = unit.id;
                scenario.unitData.RemoveUnit(unitID);

                EventManager.Instance.SendEvent(new RemoveUnitEvent(unitID));
                break;
            case OperationType.Remove:
                reverseOp = AddUnit(unit);

                // Re-added under its own id, which the reverse operation and references to the unit hold.
                scenario.unitData.AddUnit(unit, unit.id);

                EventManager.Instance.SendEvent(new AddUnitEvent(unit));
                break;
            case OperationType.Update:
                // The unit currently stored is cloned into the reverse operation before UpdateUnit
                // replaces it.
                Unit oldUnit = scenario.unitData.GetUnitByID(unit.id);
                reverseOp = UpdateUnit(oldUnit);

                scenario.unitData.UpdateUnit(unit);

                // Listeners get only the unit id, whereas the add event passes the unit itself.
                EventManager.Instance.SendEvent(new UpdateUnitEvent(unit.id));
                break;
            default:
                reverseOp = null;
                break;
        }

        return reverseOp;
    }
}
