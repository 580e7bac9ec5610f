using System.ComponentModel;

namespace Sellania.UncLib.LinProp
{
	#region Delegates
	/// <summary>
	/// Delegated function signature for numerical functions.
	/// </summary>
	public delegate double[] NumericalFunctionDelegate(double[] x);

	/// <summary>
	/// The worker and event arguments let a long-running evaluation report progress or check for
	/// cancellation.
	/// </summary>
	public delegate double[] NumericalFunctionDelegate2(double[] x, BackgroundWorker worker, DoWorkEventArgs e);

	/// <summary>
	/// Delegated function signature used with Input Id DecoderDelegate.
	/// </summary>
	public delegate string UnknownIdDecoderDelegate(UncLib.Core.Unc.InputId id);
	#endregion Delegates
}

namespace Sellania.UncLib.LinProp.Interface
{
	/// <summary>
	/// Initialization of a system output from its inputs and their derivatives.
	/// </summary>
	public interface ISystem
	{
		/// <summary>
		/// sys_diffs[i] is the partial derivative of the output with respect to sys_inputs[i]; both
		/// arrays share the same indexing.
		/// </summary>
		void Init(double value, UncNumber[] sys_inputs, double[] sys_diffs);
	}
}
