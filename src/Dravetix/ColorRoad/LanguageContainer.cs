/*
 * Groups translation entries into separate lists by area: menu, game, tutorial, hint, enum, data
 * and store.
 */
using System;
using System.Collections.Generic;

namespace Dravetix.ColorRoad
{
    public class LanguageContainer
    {

        public List<Translation> Menu;

        public List<Translation> Game;

        public List<Translation> Tutorial;

        public List<Translation> Hint;

        public List<Translation> Enum;

        public List<Translation> Data;

        public List<Translation> Store;
    }
}
