-- Stand-in data set of the vehicle database: a few makes, models and vehicles of several types (car, truck, bus, motor)
-- and regions (EU = 2, USA = 1, UK = 5), with OEM ids and QR codes. VehicleDatabase.Build runs the shipped schema
-- (004_CRSWindows/Data/crs_selection.sql) and then this file into a new crs_selection.sqlite.
-- Names are in English (enu) and German (ger); the other language columns stay empty.
-- The data set has more than 20 vehicle graphics: the program counts its installed data as valid only from 20 on
-- (DataInfoHelperFunctions.CheckDataFilesAsync); the later ones are other years, variants and regions of the same
-- makes and models. The incremental update (data/update/update.sql) adds rec_id 1011 / graphic 11.
-- OEM ids (cross_link.dat_nr) are kept as NN-NNN-NNNN: the 9-digit form (e.g. 123456789) is the same id as typed,
-- OEMIDSelectionViewModel turns it into 12-345-6789 before the look-up.
-- QR codes (qr_codes.qr_code) are kept without scheme and trailing slash, as QRCodeSelectionViewModel looks them up
-- (the code on the vehicle reads e.g. https://qr.crs.example/v/VW-GOLF8-GTE-STEEL).

INSERT INTO makes (id, make) VALUES
    (1, 'Volkswagen'), (2, 'Toyota'), (3, 'Tesla'), (4, 'MAN'), (5, 'Yamaha'), (6, 'Ford');

INSERT INTO models (id, model) VALUES
    (1, 'Golf'), (2, 'Prius'), (3, 'Model 3'), (4, 'Lion''s City'), (5, 'MT-07'), (6, 'F-150'), (7, 'TGX');

INSERT INTO model_info (id, info) VALUES
    (1, 'VIII'), (2, 'IV'), (3, 'Long Range'), (4, '12 E'), (5, 'ABS'), (6, 'Lightning'), (7, 'Euro 6'), (8, 'V'),
    (9, '18 E');

INSERT INTO extra_model_info (id, info) VALUES
    (1, 'GTE'), (2, 'Plug-in Hybrid'), (3, 'Dual Motor'), (4, 'Battery electric'), (5, 'Standard'),
    (6, 'Extended Range'), (7, 'Diesel');

INSERT INTO body_styles (id, style_enu, style_ger) VALUES
    (1, 'Hatchback', 'Schrägheck'), (2, 'Sedan', 'Limousine'), (3, 'City bus', 'Stadtbus'),
    (4, 'Naked bike', 'Naked Bike'), (5, 'Pickup', 'Pick-up'), (6, 'Tractor unit', 'Sattelzugmaschine');

INSERT INTO body_style (id, body_style_id) VALUES
    (1, 1), (2, 2), (3, 3), (4, 4), (5, 5), (6, 6);

INSERT INTO style_info_types (info, info_enu, info_ger) VALUES
    ('HB5', '5 doors', '5 Türen'), ('SD4', '4 doors', '4 Türen'), ('LF', 'Low floor', 'Niederflur'),
    ('S2', '2 seats', '2 Sitze'), ('CC', 'Crew cab', 'Doppelkabine'), ('T42', '4x2', '4x2'), ('T62', '6x2', '6x2');

INSERT INTO body_style_info (id, info) VALUES
    (1, 'HB5'), (2, 'SD4'), (3, 'LF'), (4, 'S2'), (5, 'CC'), (6, 'T42'), (7, 'T62');

INSERT INTO roof_info_types (id, info_enu, info_ger) VALUES
    (1, 'Steel roof', 'Stahldach'), (2, 'Panoramic glass roof', 'Panorama-Glasdach'), (3, 'No roof', 'Ohne Dach');

INSERT INTO years (id, year) VALUES
    (2016, 2016), (2018, 2018), (2019, 2019), (2020, 2020), (2021, 2021), (2022, 2022), (2023, 2023), (2024, 2024),
    (2025, 2025);

INSERT INTO months (id) VALUES (1), (2), (3), (4), (5), (6), (7), (8), (9), (10), (11), (12);

INSERT INTO fuel_types (id, type, type_enu, type_ger) VALUES
    (1, 'PETROL', 'Petrol', 'Benzin'), (2, 'DIESEL', 'Diesel', 'Diesel'), (3, 'HYBRID', 'Hybrid', 'Hybrid'),
    (4, 'PLUGIN_HYBRID', 'Plug-in hybrid', 'Plug-in-Hybrid'), (5, 'ELECTRIC', 'Electric', 'Elektro');

INSERT INTO vehicle_types (id, type_enu, type_ger) VALUES
    (1, 'Car', 'Pkw'), (2, 'Truck', 'Lkw'), (3, 'Bus', 'Bus'), (4, 'Special vehicle', 'Sonderfahrzeug'),
    (5, 'Camper', 'Wohnmobil'), (6, 'Motorcycle', 'Motorrad'), (7, 'Agricultural vehicle', 'Landwirtschaftliches Fahrzeug'),
    (8, 'Construction vehicle', 'Baufahrzeug'), (9, 'Vessel', 'Wasserfahrzeug'), (10, 'Trailer', 'Anhänger'),
    (11, 'Energy storage system', 'Energiespeichersystem');

INSERT INTO graphics (id, vehicle_file_nr, components, upd_version, upd_package, release) VALUES
    (1, '0001001', 'AB;HV', '1', 'base', '2026.12'), (2, '0001002', 'AB;HV;PR', '1', 'base', '2026.12'),
    (3, '0001003', 'AB;HV', '1', 'base', '2026.12'), (4, '0001004', 'AB;HV', '1', 'base', '2026.12'),
    (5, '0001005', 'HV', '1', 'base', '2026.12'), (6, '0001006', 'FT', '1', 'base', '2026.12'),
    (7, '0001007', 'AB;FT', '1', 'base', '2026.12'), (8, '0001008', 'AB;HV', '1', 'base', '2026.12'),
    (9, '0001009', 'AB;HV', '1', 'base', '2026.12'), (10, '0001010', 'AB;HV', '1', 'base', '2026.12'),
    (12, '0001012', 'AB;HV', '1', 'base', '2026.12'), (13, '0001013', 'AB;HV', '1', 'base', '2026.12'),
    (14, '0001014', 'HV', '1', 'base', '2026.12'), (15, '0001015', 'AB;FT', '1', 'base', '2026.12'),
    (16, '0001016', 'FT', '1', 'base', '2026.12'), (17, '0001017', 'AB;HV', '1', 'base', '2026.12'),
    (18, '0001018', 'AB;HV', '1', 'base', '2026.12'), (19, '0001019', 'AB;HV', '1', 'base', '2026.12'),
    (20, '0001020', 'AB;HV;PR', '1', 'base', '2026.12'), (21, '0001021', 'AB;HV', '1', 'base', '2026.12'),
    (22, '0001022', 'FT', '1', 'base', '2026.12');

-- vehicles: rec_id is the CRS id. 1012..1022 are later or earlier years, other variants and other regions of the
-- makes and models above (id 11 / rec_id 1011 is left to the incremental update).
INSERT INTO vehicles (id, rec_id, region_id, vehicle_type, make_id, display_make_id, model_id, model_info_id,
    extra_model_info_id, body_style_id, body_style_info_id, roof_info_type_id, year_start_id, month_start_id,
    year_end_id, month_end_id, fuel_type_id, graphic_id) VALUES
    (1, 1001, 2, 1, 1, 0, 1, 1, 1, 1, 1, 1, 2020, 3, 2024, 12, 4, 1),
    (2, 1002, 2, 1, 1, 0, 1, 1, 1, 1, 1, 2, 2020, 3, 2024, 12, 4, 2),
    (3, 1003, 2, 1, 2, 0, 2, 2, 2, 1, 1, 1, 2016, 1, 2022, 12, 3, 3),
    (4, 1004, 2, 1, 3, 0, 3, 3, 3, 2, 2, 2, 2019, 2, 2023, 9, 5, 4),
    (5, 1005, 2, 3, 4, 0, 4, 4, 4, 3, 3, 3, 2020, 6, 2025, 12, 5, 5),
    (6, 1006, 2, 6, 5, 0, 5, 5, 5, 4, 4, 3, 2021, 1, 2024, 12, 1, 6),
    (7, 1007, 2, 2, 4, 0, 7, 7, 7, 6, 6, 1, 2020, 1, 2025, 12, 2, 7),
    (8, 1008, 1, 1, 3, 0, 3, 3, 3, 2, 2, 2, 2018, 7, 2023, 9, 5, 8),
    (9, 1009, 1, 1, 6, 0, 6, 6, 6, 5, 5, 1, 2022, 4, 2025, 12, 5, 9),
    (10, 1010, 5, 1, 1, 0, 1, 1, 1, 1, 1, 1, 2020, 9, 2024, 12, 4, 10),
    (12, 1012, 2, 1, 2, 0, 2, 8, 2, 1, 1, 1, 2023, 1, 2025, 12, 4, 12),
    (13, 1013, 2, 1, 3, 0, 3, 3, 3, 2, 2, 2, 2023, 10, 2025, 12, 5, 13),
    (14, 1014, 2, 3, 4, 0, 4, 9, 4, 3, 3, 3, 2021, 1, 2025, 12, 5, 14),
    (15, 1015, 2, 2, 4, 0, 7, 7, 7, 6, 7, 1, 2020, 1, 2025, 12, 2, 15),
    (16, 1016, 2, 6, 5, 0, 5, 5, 5, 4, 4, 3, 2018, 1, 2020, 12, 1, 16),
    (17, 1017, 1, 1, 2, 0, 2, 2, 2, 1, 1, 1, 2016, 1, 2022, 12, 3, 17),
    (18, 1018, 1, 1, 3, 0, 3, 3, 3, 2, 2, 2, 2023, 10, 2025, 12, 5, 18),
    (19, 1019, 1, 1, 6, 0, 6, 6, 5, 5, 5, 1, 2022, 4, 2025, 12, 5, 19),
    (20, 1020, 5, 1, 1, 0, 1, 1, 1, 1, 1, 2, 2020, 9, 2024, 12, 4, 20),
    (21, 1021, 5, 1, 3, 0, 3, 3, 3, 2, 2, 2, 2019, 6, 2023, 9, 5, 21),
    (22, 1022, 5, 6, 5, 0, 5, 5, 5, 4, 4, 3, 2021, 1, 2024, 12, 1, 22);

-- OEM ids: one id for both roof variants of the Golf GTE, one id for the Model 3 in two regions.
INSERT INTO cross_link (rec_id, dat_nr) VALUES
    (1001, '12-345-6789'), (1002, '12-345-6789'), (1003, '23-456-7890'), (1004, '34-567-8901'),
    (1008, '34-567-8901'), (1005, '45-678-9012'), (1007, '56-789-0123'), (1009, '67-890-1234');

INSERT INTO qr_codes (rec_id, qr_code) VALUES
    (1001, 'qr.crs.example/v/VW-GOLF8-GTE-STEEL'), (1002, 'qr.crs.example/v/VW-GOLF8-GTE-PANO'),
    (1004, 'qr.crs.example/v/TESLA-MODEL3-LR'), (1008, 'qr.crs.example/v/TESLA-MODEL3-LR'),
    (1005, 'qr.crs.example/v/MAN-LIONSCITY-12E'), (1006, 'qr.crs.example/v/YAMAHA-MT07');

INSERT INTO version_history (id, label) VALUES (1, '2026.12.1');
