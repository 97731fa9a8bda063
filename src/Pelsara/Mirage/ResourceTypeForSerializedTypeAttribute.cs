/*
 * Attribute that tags a type with a resource id string, set in the constructor and read through
 * ResourceId.
 */
using System;

namespace Pelsara.Mirage
{
  public class ResourceTypeForSerializedTypeAttribute : Attribute
  {
    private string resourceId;
    
    public ResourceTypeForSerializedTypeAttribute(string resourceId)
    {
      this.resourceId = resourceId;
    }

    public string ResourceId
    {
      get
      {
        return resourceId;
      }
    }
  }
}
