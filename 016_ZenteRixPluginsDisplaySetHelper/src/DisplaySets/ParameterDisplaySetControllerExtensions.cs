namespace ZenteRix.Plugins.DisplaySetHelper.DisplaySets
{
    using JetBrains.Annotations;
    using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;
    using ZenteRix.Plugins.DisplaySetHelper.Interfaces;
    using SELNEVO.Core;

    public static class ParameterDisplaySetControllerExtensions
    {
        #region Public Methods
        /// <summary>
        /// True only when there are at least two parameters, a non-empty session key, and the
        /// filled slots are exactly the first two or the first three.
        /// </summary>
        public static bool HasParametersCorrectlyConfigured([NotNull] this IDisplaySet displaySet)
        {
            // If there aren't at least 2 parameters then the display set isn't properly configured
            if (displaySet.ParameterCount < 2)
            {
                return false;
            }

            // If there isn't a CompositeSessionKey then the display set isn't properly configured
            if (displaySet.CompositeSessionKey == CompositeSessionKey.Empty)
            {
                return false;
            }

            if (displaySet.ParameterControllers == null)
            {
                return false;
            }

            // Bit i is set when slot i holds a controller. For example, slots 0 and 1 filled give
            // 1 + 2 = 3, and slots 0, 1 and 2 filled give 7. A gap, such as slots 0 and 2 giving
            // 5, fails the check.
            var bitMap = 0;
            for (var i = 0; i < displaySet.ParameterControllers.Length; ++i)
            {
                if (displaySet.ParameterControllers[i] != null)
                {
                    bitMap += 1 << i;
                }
            }

            return bitMap == 3 || bitMap == 7;
        } 
        #endregion
    }
}
