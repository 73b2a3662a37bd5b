/*
 * Product that carries only a stored Type and has no animation target, so GetAnimationTarget
 * returns null.
 */
using System;
using UnityEngine;

public class AbstractProduct : Product {
    private Type _abstractType;

    public AbstractProduct(Type abstractType) {
        _abstractType = abstractType;
    }

    public override Transform GetAnimationTarget() {
        return null;
    }

    public Type abstractType {
        get { return _abstractType; }
    }
}
