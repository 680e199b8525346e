/*
 * Holds the sprites for one machine and finds a symbol sprite by name.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Assets.Scripts
{
    public class MachineVisualData
    {
        public Sprite MachineMain;
        public Sprite MachineBackground;
        public List<Sprite> Symbols;

        /// <summary>
        /// Does a linear scan that skips null entries and returns the first sprite whose name
        /// matches exactly, or null when none does.
        /// </summary>
        public Sprite GetSymbolSprite(string symbolName)
        {
            foreach (var symbol in Symbols)
            {
                if (symbol != null && symbol.name == symbolName)
                {
                    return symbol;
                }
            }

            return null;
        }
    }
}
