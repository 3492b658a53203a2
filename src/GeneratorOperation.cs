/*
 * Records adding or removing a generator so the change can be reverted. Applying an Add record
 * removes the generator by id, applying a Remove record adds the stored generator back, and each
 * returns the opposite record. Each record keeps its own generator clone, so Clone copies it
 * again. Update records change nothing and return null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class GeneratorOperation : Operation {
    public enum OperationType { Add, Remove, Update };

    public OperationType type;
    public Generator     generator;

    public static GeneratorOperation AddGenerator( Generator generator ) {
        return GeneratorOperation.CreateGeneratorOperation( OperationType.Add, generator );
    }

    public static GeneratorOperation RemoveGenerator( Generator generator ) {
        return GeneratorOperation.CreateGeneratorOperation( OperationType.Remove, generator );
    }

    public static GeneratorOperation CreateGeneratorOperation( OperationType type, Generator generator ) {
        GeneratorOperation op = GeneratorOperation.CreateInstance<GeneratorOperation>();
        op.type      = type;
        op.generator = generator.Clone();
        return op;
    }

    public override Operation Clone() {
        return GeneratorOperation.CreateGeneratorOperation( this.type, this.generator );
    }

    public override Operation ApplyToScenario( Scenario scenario ) {
        Operation op;
        switch( this.type) {
        case OperationType.Add:
            // The reverse is built from the stored clone before removal, so it still carries the
            // generator's state.
            op = GeneratorOperation.RemoveGenerator( this.generator );
            scenario.generatorData.RemoveGeneratorByID( this.generator.id, disconnect:false );
            break;
        case OperationType.Remove:
            // The stored clone itself goes into the scenario; the returned operation holds its own
            // clone, taken after AddGenerator gave it a new id.
            scenario.generatorData.AddGenerator( this.generator, connect:false );
            op = GeneratorOperation.AddGenerator( this.generator );
            break;
        default:
            op = null;
            break;
        }
        return op;

    }

}
