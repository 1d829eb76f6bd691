/*
 * Holds an IsAgainstWall value for forward, back, left and right.
 */
using UnityEngine;
namespace Alchemy
{
    public class AgainstWallDir
    {
        public IsAgainstWall Forward;
        public IsAgainstWall Back;
        public IsAgainstWall Left;
        public IsAgainstWall Right;
    }
}
