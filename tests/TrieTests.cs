/*
 * Tests CustomDataStructures.Trie through its public calls: weighted best matches under a prefix,
 * listing the words under a prefix, and what Insert does with a word that is already the start of
 * a longer one.
 */
using System.Collections.Generic;
using CustomDataStructures;
using Xunit;

public class TrieTests
{
	[Fact]
	public void CompletionsComeHeaviestFirstAndLeaveOutThePrefix()
	{
		Trie trie = new Trie();
		trie.Insert("cat", 5, false);
		trie.Insert("cats", 3, false);
		trie.Insert("catty", 9, false);
		trie.Insert("dog", 7, false);

		// Under "ca", the words are cat (5), cats (3) and catty (9), so the two heaviest are catty
		// and then cat.
		List<TrieWord> best = trie.GetBestMatches("ca", trie.root, 2);
		Assert.Equal(new[] { "catty", "cat" }, best.ConvertAll(w => w.Word));
		// The list for "cat" leaves out "cat" itself.
		Assert.Equal(new[] { "cats", "catty" }, trie.FindAllWords("cat", trie.root).ConvertAll(w => w.Word));
		// The heaviest word under "c" is catty, at 9.
		Assert.Equal("catty", trie.GetBestMatch("c", trie.root).Word);
		Assert.Empty(trie.FindAllWords("x", trie.root));
	}

	[Fact]
	public void AWordAlreadyPresentAsAPrefixIsNotRecorded()
	{
		Trie trie = new Trie();
		trie.Insert("cats", 1, false);
		// Inserting cat after cats records nothing, so FindWord finds no "cat".
		trie.Insert("cat", 2, false);

		Assert.Null(trie.FindWord("cat", trie.root));
		Assert.Equal("cats", trie.FindWord("cats", trie.root).Word);
	}
}
