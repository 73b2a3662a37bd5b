/*
 * A barn product marked as a construction resource, with no extra behaviour.
 */
using UnityEngine;

public class Stone : BarnProduct,  ConstructionResource
{

    public Stone(): base() { }
}
