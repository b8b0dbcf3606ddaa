using System.Collections.Generic;
using System.Text;
using CustomDataStructures;

namespace CustomDataStructures
{
	/// <summary>
	/// A node is a word end only when it is a TrieWord. Plain nodes only carry children.
	/// </summary>
	public class TrieNode
	{
		public Dictionary<char, TrieNode> nextNodes;
	    
	    public TrieNode()
	    {
	        nextNodes = new Dictionary<char, TrieNode>();
	    }

	    public bool Contains(char c)
	    {
	        return nextNodes.ContainsKey(c);
	    }
	    
	    /// <summary>
	    /// Get a trie child node
	    /// </summary>
	    /// <param name="c"></param>
	    /// <returns></returns>
	    public TrieNode GetChild(char c)
	    {
	        TrieNode node;

	        if (nextNodes.TryGetValue(c, out node))
	        {
	            return node;
	        }

	        return null;
	    }

	}

	/// <summary>
	/// Ordered by weight ascending, so Sort puts the lightest word first.
	/// </summary>
	public class TrieWord : TrieNode, System.IComparable<TrieWord>
	{
		string		_word = null;
		float		_weight = 0f;
		bool		_chatOnly;
		
		public TrieWord( string word, float weight, bool chatOnly ) : base()
		{
			_word = word;
			_weight = weight;
			_chatOnly = chatOnly;
		}
		
		public string Word
		{
			get{ return _word; }
		}
		
		public float Weight
		{
			get{ return _weight; }
		}

	    public bool ChatOnly
	    {
	        get { return _chatOnly; }
	    }

	    public int CompareTo(TrieWord otherWord)
	    {
	        return Weight.CompareTo(otherWord.Weight);
	    }
	}	
	
	public class Trie
	{
		public TrieNode root = new TrieNode();

		public Trie() : base()
		{

		}
		/// <summary>
		/// Insert a word into the Trie.
		/// </summary>
		/// <param name="word"></param>
		public void Insert(string word, int weight, bool chatOnly)
		{
			// Null or empty words are ignored. Only the last character can become a TrieWord, and
			// only when that node does not exist yet. So a duplicate keeps its first weight, and a
			// word already present as a prefix node is not recorded.
			if(string.IsNullOrEmpty(word))
				return;

			TrieNode currrentNode = root;
			TrieNode nodeToUse = null;

			for (int i = 0; i < word.Length; i++)
			{
				char c = word[i];

				//grab the actual node that we are looking for
				nodeToUse = currrentNode.GetChild(c);

				//if there isnt a node with the char already, add one
				if (nodeToUse == null)
				{
					if (i < (word.Length - 1))
					{
						// The node is missing here, so this call always creates it.
						nodeToUse = Insert(c, currrentNode);
						

					}
					else
					{
						nodeToUse = EndWord(c, word, currrentNode, weight, chatOnly);
					}
				}

				currrentNode = nodeToUse;
			}
		}

		/// <summary>
		/// Insert a character into the trie.
		/// This is one "node" of the trie. It represents one letter or symbol in a word
		/// </summary>
		/// <param name="c"></param>
		/// <param name="node"></param>
		/// <returns></returns>
		private TrieNode Insert(char c, TrieNode node)
		{
			if (node.Contains(c))
	            return null;

	        TrieNode newNode = new TrieNode();
	        node.nextNodes.Add(c, newNode);

	        return newNode;
		}


		/// <summary>
	    /// Represents the end character in the word
	    /// This is where we store the actual word, and its weight
	    /// </summary>
	    /// <param name="c"></param>
	    /// <param name="node"></param>
	    /// <returns></returns>
		private TrieWord EndWord(char c, string word, TrieNode node, int weight, bool chatOnly)
	    {
	        //there is already a node in there with this character
	        if (node.Contains(c))
	            return null;

	        TrieWord newWord = new TrieWord(word, weight, chatOnly);

	        node.nextNodes.Add(c, newWord);

	        return newWord;
	    }

		/// <summary>
		/// Find a specific word in the trie.
		/// Returns a trie word
		/// </summary>
		/// <param name="word"></param>
		public TrieWord FindWord(string word, TrieNode node)
		{
			// Walks one character per call. Returns the TrieWord only when the last character's
			// node is a word end; otherwise null.
			if (string.IsNullOrEmpty(word))
				return null;

			char ch = word[0];

			TrieNode tmpNode = node.GetChild(ch);

			if (tmpNode != null)
			{
				TrieWord wordNode = tmpNode as TrieWord;

	            if (wordNode != null && word.Length == 1)
	            {
	                return wordNode;
	            }


				return FindWord(word.Substring(1), tmpNode);

			}
	        return null;
		}

		/// <summary>
		/// Collects every word strictly below the prefix, so the prefix itself is not included even
		/// when it is a word. Returns null for empty input and an empty list when the prefix is not
		/// found.
		/// </summary>
		public List<TrieWord> FindAllWords(string word, TrieNode root)
		{
			if(string.IsNullOrEmpty(word))
				return null;

			List<TrieWord> allWords = new List<TrieWord>();
			TrieNode lastNodeNode = GetLastCharNodeOfWord(word, root);
			if(lastNodeNode != null)
			{
				foreach (KeyValuePair<char, TrieNode> kvp in lastNodeNode.nextNodes)
				{
					allWords = FindAllWords(kvp.Key, lastNodeNode, allWords);
				}
			}

			return allWords;
		}

		private List<TrieWord> FindAllWords(char c, TrieNode node, List<TrieWord> allWords)
		{
			TrieNode tmpNode = node.GetChild(c);
	        if (tmpNode != null)
	        {
				TrieWord wordNode = tmpNode as TrieWord;

				// Words can continue into longer words, so children are searched below word nodes
				// too.
				if(wordNode != null)
				{
					allWords.Add(wordNode);

					//A word may be a substring of another word. "cat" also inside of "cats"
					//check if a trie word has other nodes after it, and if it does look for a longer word that begins with the current letters
					if (wordNode.nextNodes.Count > 0)
	                {
	                    foreach (KeyValuePair<char, TrieNode> kvp in tmpNode.nextNodes)
	                    {						
	                        allWords = FindAllWords(kvp.Key, tmpNode, allWords);
	                    }
	                }						
				}
				else
				{
					foreach (KeyValuePair<char, TrieNode> kvp in tmpNode.nextNodes)
	                {
	                    allWords = FindAllWords(kvp.Key, tmpNode, allWords);
	                }
				}
	        }

			return allWords;
		}

		/// <summary>
		/// Gets one, highest weighted word based off of one word.
		/// Returns null if not found.
		/// </summary>
		/// <param name="word"></param>
		/// <param name="root"></param>
		/// <returns></returns>
		public TrieWord GetBestMatch(string word, TrieNode root)
		{
			// Returns null only for empty input. An unknown prefix, or one with no longer words,
			// returns the placeholder with empty Word and weight -1.
			if(string.IsNullOrEmpty(word))
				return null;

			// Weight -1 lets any stored word with a weight above -1 replace it.
			TrieWord bestWord = new TrieWord( string.Empty, -1, false );  //we will end up on the last letter of the word we are trying to complete, however that last letter node isnt a whole word
			TrieNode lastNodeNode = GetLastCharNodeOfWord(word, root);
			if(lastNodeNode != null)
			{
				foreach (KeyValuePair<char, TrieNode> kvp in lastNodeNode.nextNodes)
				{
					bestWord = GetBestMatch(kvp.Key, lastNodeNode, bestWord);
				}
			}

			return bestWord;
		}

		private TrieWord GetBestMatch(char c, TrieNode node, TrieWord bestWord)
		{
			if(c == char.MinValue)
				return null;

			TrieNode tmpNode = node.GetChild(c);
	        if (tmpNode != null)
	        {
				TrieWord wordNode = tmpNode as TrieWord;

				if(wordNode != null)
				{
					// Strict comparison, so with equal weights the first word visited wins, in
					// dictionary order.
					if(wordNode.Weight > bestWord.Weight)
					{
						bestWord = wordNode;
					}


					//as we may be trying to predict the next word after "cat" the word cat, might be the best weighted, but we need to go through all of the possible
					//nodes keep in mind this isnt a perfect solution, e.g. cat, cats, catty, catcher, everything inside the nodes of t would go through here and be evaluated if the root node was "c"
					//and "a" was the root node word. BestMatch( "cat" , root ) will return the best match for whatever word would best describe the next word. So if you are considering "cat" you may end up with
					//"cat" being the best predicted next word, but its a match
					foreach (KeyValuePair<char, TrieNode> kvp in wordNode.nextNodes)
	                {
	                    bestWord = GetBestMatch(kvp.Key, wordNode, bestWord);
	                }
					
				}
				else
				{
					foreach (KeyValuePair<char, TrieNode> kvp in tmpNode.nextNodes)
	                {
	                    bestWord = GetBestMatch(kvp.Key, tmpNode, bestWord);
	                }
				}				
	        }

			return bestWord;
		}

		/// <summary>
		/// Get a list of the best completions for a word.
		/// </summary>
		/// <param name="word"></param>
		/// <param name="root"></param>
		/// <param name="numMatches"></param>
		/// <returns></returns>
		public List<TrieWord> GetBestMatches(string word, TrieNode root, int numMatches)
		{
			if(string.IsNullOrEmpty(word))
				return null;

			List<TrieWord> outList = new List<TrieWord>();

			// Placeholders with weight -1 mark slots that no word filled.
			for (int i = 0; i < numMatches; i++)
			{
				outList.Add( new TrieWord( string.Empty, -1, false ) );
			}

			List<TrieWord> allWords = FindAllWords( word, root );

			// Each slot takes the heaviest word not already in the list. Example: weights 5, 3, 9
			// with numMatches 2 fill slot 0 with 9 and slot 1 with 5.
			for (int i = 0; i < outList.Count; i++)
			{
				for (int j = 0; j < allWords.Count; j++)
				{
					if (allWords[j].Weight > outList[i].Weight && !outList.Contains(allWords[j]) )
					{
						outList[i] = allWords[j];
					}
				}
			}

			//clear off any lists that havent been touched, e.g. 2 best matches for a word with only 1 match
			for (int i = outList.Count - 1; i >= 0; i--)
			{
				// Insert rejects empty words, so only placeholders match here.
				if (outList[i].Word == string.Empty && outList[i].Weight == -1)
				{
					outList.RemoveAt(i);
				}
			}

		    // Sort is ascending, so Reverse leaves the heaviest word first.
		    outList.Sort();
		    outList.Reverse();

			return outList;
		}

		/// <summary>
		/// Returns the node that represents the last character in the word
		/// Null if it isnt found.
		/// </summary>
		/// <param name="word"></param>
		/// <param name="node"></param>
		/// <returns></returns>
		private TrieNode GetLastCharNodeOfWord(string word, TrieNode node)
		{
			// Returns null as soon as any character of the word has no node.
			if(string.IsNullOrEmpty(word))
				return null;

			char c = word[0];

			TrieNode tmpNode = node.GetChild(c);

			if (tmpNode != null)
			{
				if (word.Length > 1)
				{
					tmpNode = GetLastCharNodeOfWord(word.Substring(1), tmpNode);
				}
				else if(word.Length == 1)
				{
					return tmpNode;
				}	

				return tmpNode;			
			}

			return tmpNode;
		} 

		#region Debugging

		static string isWordNodeDebug( TrieNode node )
		{
			TrieWord wordNode = node as TrieWord;

	        if (wordNode != null)
			{
				return " -> \"" + wordNode.Word + "\" w:" + wordNode.Weight + " - co:" + wordNode.ChatOnly;
			}

			return string.Empty;
		}

		/// <summary>
		/// Indents one space per depth. Word nodes also print their word, weight and chat flag.
		/// </summary>
		public static void PrintTrie(TrieNode node, ref StringBuilder output, int depth = 0)
		{

			string curSpace = new string(' ', depth );
			
			foreach (KeyValuePair<char, TrieNode> kvp in node.nextNodes)
			{
				output.AppendLine( curSpace + kvp.Key + isWordNodeDebug(kvp.Value) );

				if (kvp.Value.nextNodes.Count > 0)
				{
					PrintTrie(kvp.Value, ref output,  depth + 1);
				}
			}
		}

		public static void PrintWordList(List<TrieWord> words, string name)
		{
			Dbg.Log("----- List " + name + " -----");

			foreach (TrieWord word in words)
			{
				Dbg.Log(word.Word + " - w:" + word.Weight + " co:" + word.ChatOnly);
			}

			Dbg.Log("-----------------------");
		}

		#endregion

	}
}
