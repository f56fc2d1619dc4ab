/*
 * Declares a typed preference store: Set<T> writes a value, and the Get<T> overloads return a
 * string, bool, int or long, falling back to a default.
 */
namespace AASW15.Services;

public interface IPrefService
{
    string SHARED_NAME { get; }

    void Set<T>(object val);
    string Get<T>(string defaultValue = "", bool allowEmptyValue = true);

    bool Get<T>(bool defaultValue);
    int Get<T>(int defaultValue);
    long Get<T>(long defaultValue);
}
