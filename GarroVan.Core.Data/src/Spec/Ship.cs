/*
 * Serializable container for a ship's specification, dimensions, frame table and categories. The
 * first three start as new default instances. Categories stay null until they are assigned or
 * until InitDefaultCategoryList fills them. That method seeds defaults only when the list is null
 * or empty, so it never overwrites a populated list.
 */
using System.Collections.Generic;
using System.Linq;

namespace GarroVan.Core.Data.Spec
{
    using System;

    [Serializable]
    public class Ship
    {
        public Specification Specification { get; set; } = new Specification();

        public Dimensions Dimensions { get; set; } = new Dimensions();

        public FrameTableDefinition FrameTableDefinition { get; set; } = new FrameTableDefinition();

        /// <summary>
        /// This field has no initializer, unlike the other members, so Categories is null on a new
        /// Ship.
        /// </summary>
        private List<Category> categories;
        public List<Category> Categories
        {
            get
            {
                return categories;
            }
            set
            {
                categories = value;
            }
        }

        public void InitDefaultCategoryList()
        {
            if (categories == null || !categories.Any())
            {
                // Nine defaults follow, each with a fresh Guid, DamagePerm 95, DefaultDensity 1
                // and MaxFillingPerc 100. They differ in name, CategoryId and RGB colour, and only
                // CARGO sets DefaultContentName. Seeding an emptied list again produces new Ids.
                categories = new List<Category>();
                categories.Add(new Category() { Id = Guid.NewGuid(), Name = "CARGO", CategoryId = "CARGO", DamagePerm = 95, DefaultDensity = 1, DefaultContentName = "CARGO", MaxFillingPerc = 100, R = 247, G = 150, B = 70});

                categories.Add(new Category() { Id = Guid.NewGuid(), Name = "WATER BALLAST", DamagePerm = 95, DefaultDensity = 1, CategoryId = "WB", MaxFillingPerc = 100, R = 0, G = 176, B = 80});
                categories.Add(new Category() { Id = Guid.NewGuid(), Name = "FRESHWATER", DamagePerm = 95, DefaultDensity = 1, CategoryId = "FW", MaxFillingPerc = 100, R = 0, G = 176, B = 240 });

                categories.Add(new Category() { Id = Guid.NewGuid(), Name = "MDO", DamagePerm = 95, DefaultDensity = 1, CategoryId = "MDO", MaxFillingPerc = 100, R = 185, G = 205, B = 229 });
                categories.Add(new Category() { Id = Guid.NewGuid(), Name = "HFO", DamagePerm = 95, DefaultDensity = 1, CategoryId = "HFO", MaxFillingPerc = 100, R = 217, G = 149, B = 148 });
                categories.Add(new Category() { Id = Guid.NewGuid(), Name = "LUB OIL", DamagePerm = 95, DefaultDensity = 1, CategoryId = "LO", MaxFillingPerc = 100, R = 252, G = 213, B = 181 });
                categories.Add(new Category() { Id = Guid.NewGuid(), Name = "THERMAL OIL", DamagePerm = 95, DefaultDensity = 1, CategoryId = "TO", MaxFillingPerc = 100, R = 196, G = 189, B = 150 });

                categories.Add(new Category() { Id = Guid.NewGuid(), Name = "OTHER", DamagePerm = 95, DefaultDensity = 1, CategoryId = "OTH", MaxFillingPerc = 100, R = 128, G = 128, B = 128 });
                categories.Add(new Category() { Id = Guid.NewGuid(), Name = "MISC", DamagePerm = 95, DefaultDensity = 1, CategoryId = "MISC", MaxFillingPerc = 100, R = 191, G = 191, B = 191 });

            }
        }
    }
}
