/*
 * Set a file path first; GetProperties then returns that file's properties.
 */
namespace com.dalrilia.openkernel.search
{

public interface ISearchPropertyExtractor
{
  void SetFilePath(string filePath);
  string GetFilePath();

  OpenSearchFileProperty[]  GetProperties();
}
}
