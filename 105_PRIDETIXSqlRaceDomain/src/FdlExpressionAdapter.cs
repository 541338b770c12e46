using System;
using System.Collections.Generic;
using NCalc;
using NCalc.Handlers;

namespace PRIDETIX.SqlRace.Domain
{
	/// <summary>
	/// Base class to convert an fdl expression to NCalc compatible compiled expression used for conversions.
	/// </summary>
	public class FdlExpressionAdapter : IExpressionAdapter
	{
		/// <summary>
		/// Every expression must contain this name; its value is supplied through Parameters before
		/// Evaluate is called.
		/// </summary>
		public static string FdlExpressionParameterName = "fconv_dummy";

		/// <summary>
		/// The FDL expression text.
		/// </summary>
		public string FdlExpression { get; set; }

		private readonly Expression expression;

		public FdlExpressionAdapter(string fdlExpression)
		{
			FdlExpression = fdlExpression;

			if (string.IsNullOrEmpty(fdlExpression))
			{
				throw new ArgumentNullException(nameof(fdlExpression));
			}

			if (!fdlExpression.Contains(FdlExpressionParameterName))
			{
				throw new ArgumentException(FdlExpressionParameterName);
			}

			// The parsed expression is cached by text, so copies of the same expression reuse the
			// parse.
			this.expression = new Expression(fdlExpression);

			this.expression.EvaluateFunction += HandleExpressionEvaluatingFunction;
		}

		public IDictionary<string, object> Parameters
		{
			get { return expression.Parameters; }
		}

		public FdlExpressionAdapter CreateCopy()
		{
			return new FdlExpressionAdapter(FdlExpression);
		}

		public object Evaluate()
		{
			return expression.Evaluate();
		}

		private static void HandleExpressionEvaluatingFunction(string name, FunctionEventArgs args)
		{
			switch (name)
			{
				case "floor":
					{
						// The cast requires the argument to evaluate to a double; an integer
						// result makes it throw InvalidCastException.
						args.Result = Math.Floor((double)args.Parameters.Evaluate(0));
						return;
					}

				case "log":
					{
						// "log" here is base 10, not the natural log.
						args.Result = Math.Log10((double)args.Parameters.Evaluate(0));
						return;
					}
				default:
					{
						// Other names leave Result unset, so NCalc handles them as it would
						// without this handler.
						return;
					}
			}
		}
	}
}
