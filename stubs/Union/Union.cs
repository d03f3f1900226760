// Stand-in for UnionAttribute and IUnion (System.Runtime.CompilerServices), which newer .NET has
// and .NET Framework lacks; U_kVal in clsKV.cs uses them.
namespace System.Runtime.CompilerServices;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
public sealed class UnionAttribute : Attribute { }

public interface IUnion
{
    object? Value { get; }
}
