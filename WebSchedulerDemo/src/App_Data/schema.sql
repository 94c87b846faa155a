-- Tables of the planner demo. The foreign keys have no cascade, so the database refuses to
-- delete a project that still has sub-projects or items.
CREATE TABLE "Projects" (
    "Project_ID" serial PRIMARY KEY,
    "Parent_ID" integer REFERENCES "Projects" ("Project_ID"),
    "Name" varchar(100) NOT NULL,
    "Description" varchar(250) NOT NULL DEFAULT '',
    "Color" varchar(20),
    "Expanded" boolean NOT NULL DEFAULT true
);

CREATE TABLE "PlanItem" (
    "PlanItem_ID" serial PRIMARY KEY,
    "Project_ID" integer NOT NULL REFERENCES "Projects" ("Project_ID"),
    "Name" varchar(100) NOT NULL,
    "DateBegin" timestamp NOT NULL,
    "DateEnd" timestamp NOT NULL,
    "Color" varchar(20),
    "Busy" boolean NOT NULL DEFAULT false,
    "Important" boolean NOT NULL DEFAULT false
);
