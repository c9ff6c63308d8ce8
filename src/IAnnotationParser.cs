/// <summary>
/// A contract that turns an annotation string into a parsed string result.
/// </summary>
public interface IAnnotationParser
{
	string ParseAnnotation(string annotation);
}
