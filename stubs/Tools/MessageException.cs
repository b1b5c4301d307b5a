// Stand-in for the maker's utility library (Tools): the exception that carries a message for the user.
namespace Tools;

public class MessageException : Exception
{
    public MessageException(string message) : base(message) { }

    public MessageException(string message, string paramName) : base(message)
    {
        ParamName = paramName;
    }

    public string? ParamName { get; }
}
