using System;
using System.Collections.Generic;
using NCalc;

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

			// The parsed expression is cached by text (nocache false), so copies of the same
			// expression reuse the parse.
			this.expression = new Expression(Expression.Compile(fdlExpression, nocache: false))
			{
				Parameters = new Dictionary<string, object>()
			};

			this.expression.EvaluateFunction += HandleExpressionEvaluatingFunction;
		}

		public IDictionary<string, object> Parameters
		{
			// The cast is valid because the constructor always sets a Dictionary instance.
			get { return (Dictionary<string, object>)expression.Parameters; }
		}

		public FdlExpressionAdapter CreateCopy()
		{
			return new FdlExpressionAdapter(FdlExpression);
		}

		public object Evaluate()
		{
			return expression.Evaluate();
		}

		private static void HandleExpressionEvaluatingFunction(string name, FunctionArgs args)
		{
			switch (name)
			{
				case "floor":
					{
						// The cast requires the argument to evaluate to a double; an integer
						// result makes it throw InvalidCastException.
						args.Result = Math.Floor((double)args.Parameters[0].Evaluate());
						return;
					}

				case "log":
					{
						// "log" here is base 10, not the natural log.
						args.Result = Math.Log10((double)args.Parameters[0].Evaluate());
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
