namespace BelbeTia.Core
{
	/// <summary>
	/// Supplies the values of a dynamic token of <see cref="ParameterString"/>, such as
	/// #REGKEY(path)#: the text between the brackets is the parameter.
	/// </summary>
	public interface IParameterProvider
	{
		string GetValue(string param);
	}
}
