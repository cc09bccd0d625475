using System;

using System.ServiceModel;

namespace CalriRo
{
  /// <summary>
  /// Event payload wrapper carrying exactly one value, which is never null once constructed.
  /// </summary>
  public class DataEventArgs<T> :  System.EventArgs
  {
    // Constructor
    // Constructor.  data is the data that is passed into DataEventArgs.
    public DataEventArgs(T data)
    {
      // Null is rejected up front so handlers can read Data without checking it; value types
      // always pass.
      if (data == null) throw new ArgumentNullException("data", "Data cannot be Null");
      this.data = data;
    }

    // Property. Data
    // data.
    public T Data
    {
      get
      {
        return this.data;
      }
    }
    #region overrides
    // Methods
    // This converts DataEventArgs to a string and returns it.  
    public override string ToString()
    {
      // Convert.ToString yields the value's own text, so the event prints as its payload.
      return Convert.ToString(this.data);
    }
    #endregion

    #region members
    private T data;
    #endregion
  }
}
