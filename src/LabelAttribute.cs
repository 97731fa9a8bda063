/*
 * Attribute that holds one label string, which Label returns unchanged.
 */
using System;

public class LabelAttribute : Attribute
{
  private string label;

  public LabelAttribute(string label)
  {
    this.label = label;
  }

  public string Label
  {
    get
    {
      return label;
    }
  }
}
