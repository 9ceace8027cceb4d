/*
 * Builds a name-to-value map from an input that must be an AltezoCommand, pairing each entry of
 * Fields with the FieldValues entry at the same index; a repeated field name makes Add throw.
 */
using System.Collections.Generic;
using LorraTo.Input;

namespace LorraTo.Bridges.AddCard {
    class CardInfo {
        public Dictionary<string, string> CardFields { get; set; }

        public CardInfo(AltezoInput Input) {
            CardFields = GetCardFields((AltezoCommand)Input);
        }


        private Dictionary<string, string> GetCardFields(AltezoCommand command) {
            Dictionary<string, string> dict = new Dictionary<string, string>();

            for (int i = 0; i < command.Fields.Length; i++) {
                dict.Add(command.Fields[i], command.FieldValues[i]);
            }

            return dict;
        }
    }
}
