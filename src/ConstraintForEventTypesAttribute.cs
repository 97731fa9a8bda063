/*
 * Attribute that stores a list of event types, copied from its constructor arguments and returned
 * by EventTypes.
 */
using System;
using System.Collections.Generic;

public class ConstraintForEventTypesAttribute : Attribute
{
  List<Type> eventTypes;

  public ConstraintForEventTypesAttribute(params Type[] eventTypes)
  {
    this.eventTypes = new List<Type>(eventTypes);
  }

  public List<Type> EventTypes
  {
    get
    {
      return eventTypes;
    }
  }
}
