/*
 * Bundles a parser, the dialogue node it starts from and its enumerator into one entry for the
 * parsing stack. The name is built from the parser and node names.
 */
using System.Collections;

namespace CYDARIX
{
    public class ParseRequest : IRequest
    {
        public NpcGraphParser Parser;
        public DialogueNode StartingNode;
        public IEnumerator ParserEnum;
        public string Name => "Parser:" + Parser.name + " at " + StartingNode.name;
    }
}
