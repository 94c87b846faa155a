-- Demo plan: three root projects with sub-projects and items in June 2025, the window the
-- planner pages open on. Parents come before their children.
INSERT INTO "Projects" ("Project_ID", "Parent_ID", "Name", "Description", "Color", "Expanded") VALUES
    (1, NULL, 'Website relaunch', 'New company website', NULL, true),
    (2, 1, 'Design', 'Layout and graphics', '#FFC0C0', true),
    (3, 1, 'Development', 'Pages and server', '#C0C0FF', true),
    (4, NULL, 'Office move', 'Move to the new office', NULL, true),
    (5, 4, 'Planning', 'Choose offices and movers', NULL, true),
    (6, 4, 'Moving', 'Pack and move', '#C0FFC0', true),
    (7, NULL, 'Marketing', 'Summer campaign', '#FFFFC0', false),
    (8, 7, 'Newsletter', 'Monthly mailing', NULL, true);

INSERT INTO "PlanItem" ("PlanItem_ID", "Project_ID", "Name", "DateBegin", "DateEnd", "Color", "Busy", "Important") VALUES
    (1, 2, 'Mock-ups', '2025-06-02 08:00', '2025-06-06 16:00', '#FFFFC0', false, true),
    (2, 2, 'Review', '2025-06-09 08:00', '2025-06-11 16:00', NULL, false, false),
    (3, 3, 'Backend', '2025-06-09 08:00', '2025-06-20 16:00', '#C0C0FF', true, false),
    (4, 3, 'Frontend', '2025-06-16 08:00', '2025-06-27 16:00', NULL, false, false),
    (5, 3, 'Testing', '2025-06-30 08:00', '2025-07-04 16:00', '#FFE0C0', true, true),
    (6, 5, 'Find offices', '2025-06-02 08:00', '2025-06-13 16:00', NULL, false, false),
    (7, 6, 'Packing', '2025-06-23 08:00', '2025-06-26 16:00', NULL, true, false),
    (8, 6, 'Move', '2025-06-27 08:00', '2025-06-28 16:00', '#FFE0C0', false, true),
    (9, 7, 'Budget', '2025-06-04 08:00', '2025-06-05 16:00', NULL, false, false),
    (10, 8, 'June issue', '2025-06-16 08:00', '2025-06-18 16:00', '#C0FFC0', false, false);

-- The IDs above were given explicitly, so the sequences continue after them.
SELECT setval(pg_get_serial_sequence('"Projects"', 'Project_ID'), (SELECT max("Project_ID") FROM "Projects"));
SELECT setval(pg_get_serial_sequence('"PlanItem"', 'PlanItem_ID'), (SELECT max("PlanItem_ID") FROM "PlanItem"));
