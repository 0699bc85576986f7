/*
 * Max, min, mean and standard deviation of one logged statistic.
 */
namespace com.dalrilia.openkernel.search
{
public class OpenSearchStatCollection
{
  public float _max;
  public float _min;
  public float _mean;
  public float _stddev;
};
}
