using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Video;
using Xunit;

namespace Architecture.Tests
{
    public class LibraryTests : EngineTest
    {
        [Fact]
        public void ValidatedLibraryHoldsOneEntryPerItemAndFindsIt()
        {
            VideoClip intro = new("Intro"), outro = new("Outro"), gone = new("Gone"), fallback = new("default");
            var lib = ScriptableObject.CreateInstance<VideoLibrary>();
            lib.entries = new List<VideoClip> { intro, intro, null, outro };
            lib.entriesInitializedList.Add(new VideoLibraryEntry(gone));
            lib.OnValidate();
            lib.OnValidate();

            Assert.Equal(new[] { intro, outro }, lib.entries);
            Assert.Equal(new[] { "Gone", "Intro", "Outro" }, lib.entriesInitializedList.Select(e => e.Name));
            Assert.Equal(3, lib.entriesInitializedList.DistinctBy(e => e.ID).Count());
            Assert.Contains(Logs, l => l.message.Contains("Name: Gone"));

            Assert.Same(intro, lib.GetDataByName("INTRO"));
            Assert.Same(outro, lib.GetDataByID(lib.entriesInitializedList[2].ID.ToUpperInvariant()));
            Assert.Same(intro, lib.GetLibraryEntryByIDOrName("intro").Data);
            Assert.Null(lib.GetLibraryEntryByIDOrName("none", true));
            Assert.Contains(Logs, l => l.message.StartsWith("Can't find library entry of default"));

            lib.entries.Add(fallback);
            lib.OnValidate();
            Assert.Same(fallback, lib.GetDataByID("none", true));
            Assert.Same(fallback, lib.GetLibraryEntryByIDOrName("none", true).Data);
        }

        [Fact]
        public void AnEntryWithAnEmptyDataSlotIsReportedAndMissingItemsAreStillAdded()
        {
            VideoClip intro = new("Intro"), outro = new("Outro");
            var lib = ScriptableObject.CreateInstance<VideoLibrary>();
            lib.entries = new List<VideoClip> { intro };
            lib.OnValidate();
            lib.entriesInitializedList[0].Data = null;
            lib.entries.Add(outro);
            lib.OnValidate();

            Assert.Contains(Logs, l => l.message.StartsWith("List item Intro is missing assigned data"));
            Assert.Equal(new[] { null, intro, outro }, lib.entriesInitializedList.Select(e => e.Data));
        }

        [Fact]
        public void ReferenceNeverRepeatsTheLastPickWhenItCan()
        {
            var entries = "abc".Select(c => new AudioLibraryEntry(AudioClip.Create(c.ToString(), 1, 1, 1, false))).ToList();
            var reference = new AudioLibraryEntryReference { referenced = entries.Take(1).ToList() };
            Assert.Same(entries[0], reference.GetRandomDifferentThanCached());
            Assert.Same(entries[0], reference.GetRandomDifferentThanCached());

            reference.referenced = entries;
            var last = reference.GetRandom();
            for (int i = 0; i < 60; i++) Assert.NotSame(last, last = reference.GetRandomDifferentThanCached());
        }

        [Fact]
        public void SpriteStockFindsByIdInAnyCaseAndBySpriteName()
        {
            Sprite hero = new() { name = "hero_idle" }, fallback = new() { name = "blank" };
            var stock = ScriptableObject.CreateInstance<SpriteStock>();
            stock.Entries.Add(new SpriteStockEntry { Id = "Hero", Sprite = hero });
            stock.Entries.Add(new SpriteStockEntry { Id = "DEFAULT", Sprite = fallback });

            Assert.Same(hero, stock.GetLibraryEntryByIDOrDefault("hERO").Sprite);
            Assert.Same(hero, stock.GetLibraryEntryByIDOrDefault("hero", true).Sprite);
            Assert.Same(fallback, stock.GetLibraryEntryByIDOrDefault("villain").Sprite);
            Assert.Same(fallback, stock.GetLibraryEntryByIDOrDefault("villain", true).Sprite);
            Assert.Same(hero, stock.GetLibraryEntryByName("HERO_IDLE").Sprite);
            Assert.True(stock.IsEntryExist(hero));
            Assert.False(stock.IsEntryExist(new Sprite()));

            stock.Entries.RemoveAt(1);
            Assert.Null(stock.GetDefaultLibraryEntry(true));
            Assert.Contains(Logs, l => l.message.StartsWith("Can't find default library entry"));
        }
    }
}
