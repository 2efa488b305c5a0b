/*
 * Maps a temperature to a display colour string using a static table of eleven bands covering -20
 * to 40. Each Temperature picks its colour once in the constructor and then exposes the value and
 * colour read-only. TemperatureScale is the immutable band record the table holds.
 */
using System;
using System.Collections.Generic;

namespace BranoRen
{
    [Serializable]
    public class Temperature
    {
        /// <summary>
        /// Shared by all instances and filled once, in order, by the static constructor; the
        /// fallback below relies on the first band being the coldest and the last the hottest.
        /// </summary>
        private static List<TemperatureScale> _tempScales = new List<TemperatureScale>();
        static Temperature()
        {
            _tempScales.Add(new TemperatureScale(-20, -10, "#ffffff"));
            _tempScales.Add(new TemperatureScale(-10, -5, "#ccffff"));
            _tempScales.Add(new TemperatureScale(-5, 0, "#99ffff"));
            _tempScales.Add(new TemperatureScale(0, 5, "#66ccff"));
            _tempScales.Add(new TemperatureScale(5, 10, "#54a9ff"));
            _tempScales.Add(new TemperatureScale(10, 15, "#ccff99"));
            _tempScales.Add(new TemperatureScale(15, 20, "#ffff99"));
            _tempScales.Add(new TemperatureScale(20, 25, "#ffcc66"));
            _tempScales.Add(new TemperatureScale(25, 30, "#ff9966"));
            _tempScales.Add(new TemperatureScale(30, 35, "#cc6666"));
            _tempScales.Add(new TemperatureScale(35, 40, "#666666"));
        }

        private float _temperatureValue;
        private string _temperatureColor;

        public Temperature(float temperature)
        {
            _temperatureValue = temperature;
            for (int i = 0; i < _tempScales.Count; i++)
            {
                // Bands exclude FromTemp and include ToTemp, so 10 falls in the 5-to-10 band and
                // gets "#54a9ff"; the first match wins.
                if (_temperatureValue > _tempScales[i].FromTemp && _temperatureValue <= _tempScales[i].ToTemp)
                {
                    _temperatureColor = _tempScales[i].TempColor;
                    break;
                }
            }
            // No band matched: values at or below -20 take the first colour, and everything else,
            // such as 41 or NaN, takes the last.
            if (string.IsNullOrEmpty(_temperatureColor))
            {
                if (_temperatureValue <= _tempScales[0].FromTemp)
                {
                    _temperatureColor = _tempScales[0].TempColor;
                }
                else
                {
                    _temperatureColor = _tempScales[_tempScales.Count - 1].TempColor;
                }
            }
        }

        public float TemperatureValue
        {
            get { return _temperatureValue; }
        }

        public string TemperatureColor
        {
            get { return _temperatureColor; }
        }
    }

    public class TemperatureScale
    {
        private float _fromTemp;
        private float _toTemp;
        private string _tempColor;

        public TemperatureScale(float from, float to, string tempColor)
        {
            _fromTemp = from;
            _toTemp = to;
            _tempColor = tempColor;
        }

        public float FromTemp
        {
            get { return _fromTemp; }
        }

        public float ToTemp
        {
            get { return _toTemp; }
        }

        public string TempColor
        {
            get { return _tempColor; }
        }
    }
}
