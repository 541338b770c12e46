/*
 * Defines a configuration store for the circuit display. It holds the names of the car speed,
 * circuit location, EOS and GLat parameters, the numeric gain, offset and rotation, the shape, an
 * invert flag, the folder for circuit definitions and the fallback global definition. Each getter
 * has a matching setter of the same type, so a value read from one implementation can be written
 * back unchanged.
 */
using ZenteRix.Plugins.CircuitDisplay.Models;
using System;

namespace ZenteRix.Plugins.CircuitDisplay.Interfaces
{
    interface ICircuitConfigurationService
    {
        // Get methods

        String GetCarSpeedParameter();

        string GetCircuitsLocationParameter();

        double GetCircuitGain();

        double GetCircuitOffset();

        // What shape is to be use as the default
        // circuit if no other is available.
        string GetGlobalCircuitDefinition();

        // Where circuit definitions are stored.

        String GetCircuitsPath();

        /// <summary>
        /// Whole degrees as an int, unlike the double CircuitRotationAngle in
        /// CommonCircuitProperties.
        /// </summary>
        int GetCircuitRotation();

        /// <summary>
        /// The result is one of the three CircuitShapes values: Circle, FigureOfEight or Open.
        /// </summary>
        CircuitShapes GetCircuitShape();

        string GetEosParameter();

        string GetGLatParameter();

        bool GetInvertCircuit();

        // Set methods

        void SetCarSpeedParameter(String carSpeedParameter);

        void SetCircuitsLocationParameter(String circuitLocationParameter);

        void SetCircuitGain(double gain);

        void SetCircuitOffset(double offset);

        void SetCircuitsPath(string circuitsPath);

        void SetCircuitRotation(int rotation);

        void SetCircuitShape(CircuitShapes circuitShape);

        void SetEosParameter(String circuitEosParameter);

        void SetGLatParameter(String gLatParameter);

        void SetInvertCircuit(bool invertCircuit);

        void SetGlobalCircuitDefinition(string globalCircuitDefinition);
    }
}
