/*
 * A mapping document for a long parameter value, with its default, hard bounds and a description.
 */
namespace com.dalrilia.openkernel.search
{
public interface ISearchParameterDoc : ISearchMappingDoc, ISearchDoc
{
   long GetValue();
   long GetDefaultValue();
   long GetHardMin();
   long GetHardMax();
   string GetDescription();
   void SetValue(long value);
}             
}
