/*
 * Keeps an ordered list of fields and a weight for each, held in two parallel lists that addField
 * fills together. Callers read the count with getSize and pair getFieldAt(i) with getWeightAt(i).
 * Both getters check the position against the field list only, so the two lists must stay the same
 * length.
 */
using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openlog;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.search;
using com.dalrilia.server.search.exceptions;

namespace com.dalrilia.server.impl.search
{

/// <summary>
/// SearchDaemon2 implementation of IPTSWeightedFieldList.
/// @see com.dalrilia.server.search.IPTSWeightedFieldList
/// </summary>
public class SWeightedFieldList : IPTSWeightedFieldList
{
  private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Search, typeof(SWeightedFieldList));

  /// <summary>
  /// A list of fields in the order in which they are to be searched.
  /// </summary>
  private IXPList _fields = new XPArrayList(10);

  /// <summary>
  /// A list of weights such that _weights[i] is the weight of the field _fields[i].
  /// </summary>
  private IXPList _weights = new XPArrayList(10);

  /// <summary>
  /// A negative weight is rejected but zero passes. The field and its weight are appended only
  /// after both checks, so a rejected call leaves both lists unchanged.
  /// </summary>
  public virtual void addField(IPTSField field, float weight)
  {
    if (null == (Object)field)
    {
      PTSearchHelper.ThrowNullArgument("field", logger);
    }
    if (weight < 0)
    {
      PTSearchHelper.ThrowException(new PTSInvalidArgumentException("Weight of field " + field.getName() + " is not positive (" + weight + ")."), logger);
    }

    _fields.Add(field);
    _weights.Add(weight);
  }

  public virtual int getSize()
  {
    return _fields.GetSize();
  }

  public virtual IPTSField getFieldAt(int position)
  {
    if (0 == _fields.GetSize())
    {
      PTSearchHelper.ThrowException(new PTSInvalidArgumentException("Field list is empty."), logger);
    }
    // With three fields added, position 3 fails with "valid range is 0 to 2". An empty list is
    // caught by the earlier check and gets its own message.
    if (position < 0 || position >= _fields.GetSize())
    {
      PTSearchHelper.ThrowException(new PTSInvalidArgumentException("Attempted to get field at position " + position + 
        "; valid range is 0 to " + (_fields.GetSize() - 1)), logger);
    }

    return (IPTSField)_fields.GetElement(position);
  }

  public virtual float getWeightAt(int position)
  {
    if (0 == _fields.GetSize())
    {
      PTSearchHelper.ThrowException(new PTSInvalidArgumentException("Field list is empty."), logger);
    }
    if (position < 0 || position >= _fields.GetSize())
    {
      PTSearchHelper.ThrowException(new PTSInvalidArgumentException("Attempted to get weight at position " + position +
        "; valid range is 0 to " + (_fields.GetSize() - 1)), logger);
    }

    return XPConvert.ToFloat(_weights.GetElement(position));
  }
}

}
