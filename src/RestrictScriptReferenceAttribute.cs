/*
 * Unity property attribute that stores the Type passed to its constructor in TypeRestriction.
 */
using System;
using UnityEngine;

public class RestrictScriptReferenceAttribute : PropertyAttribute
{
  public Type TypeRestriction;

  public RestrictScriptReferenceAttribute(Type typeRescriction)
  {
    TypeRestriction = typeRescriction;
  }
}
