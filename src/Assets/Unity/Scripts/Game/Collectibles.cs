/*
 * Declares an empty internal class Collectibles with no members or behavior.
 */
using UnityEngine;


namespace Assets.Unity.Scripts.Game
{
    class Collectibles
    {


    }
}
