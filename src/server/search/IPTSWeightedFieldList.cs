/*
 * A list of fields, each added with a float weight and read back by position.
 */
namespace com.dalrilia.server.search
{
    public interface IPTSWeightedFieldList
    {
        void addField(IPTSField field, float weight);
        int getSize();
        IPTSField getFieldAt(int position);
        float getWeightAt(int position);
    }
}
