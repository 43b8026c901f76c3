/*
 * Declares an empty subclass of MenuNav, so all its behavior comes from the base class.
 */
using UnityEngine;

public class Achievements : MenuNav
{
    
}
